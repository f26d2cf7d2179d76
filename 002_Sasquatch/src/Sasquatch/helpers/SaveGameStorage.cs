using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;using System.IO;
using System.Threading;
namespace Sasquatch.helpers {
    /// <summary>
    /// Saves and loads one XML file per title in a container on a storage device the player picks
    /// through the Guide.
    /// </summary>
    public class SaveGameStorage: GameComponent {

      /// <summary>
      /// Static, so every instance shares the chosen device and it stays after the first selection.
      /// </summary>
      static StorageDevice device;


      static string titleName;
   

      IAsyncResult result;
      bool ContainerSelectionRequested;
      bool state_inited=false,state_loaded=false,state_enabled=false;
      bool DOINITSTORAGE=false;
      PlayerIndex player2init;
      public SaveGameStorage( Game game, string titlename):base(game) {
         titleName=titlename;
      }

      bool selectiondone=false;
      #region Save

      /// <summary>
      /// Saves the game data to the selected storage device
      /// container.
      /// </summary>
      public void Save(Microsoft.Xna.Framework.PlayerIndex P, object sg)
      {
               enqueueInitStorage(P);

        Save(sg);}
          public void Save(object sg) {
                
        // Open a container
        if(device==null || !device.IsConnected)
            return;        
        StorageContainer container=null;

            try {

        container = device.OpenContainer(titleName);
            
            } catch(Exception)  {
              // If the container cannot be opened, the save is skipped without any error.
              return;
            }

        // Store the game data
        string filename = Path.Combine(container.Path, 
            container.TitleName + " SaveData.xml");
        // FileMode.Create truncates any earlier save before writing.
        FileStream stream = File.Open(filename, FileMode.Create);

        // The serializer is built for SaveGame, so sg is expected to be a SaveGame.
        XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));

        try {
        serializer.Serialize(stream, sg);

        stream.Flush();
        } finally {
        stream.Close();
        // Disposing the container commits the written file to the device.
        container.Dispose();
        }
    }
      public bool isInited() { return state_inited;}
      public bool isLoaded() { return state_loaded; }
      public bool isEnabled() { return state_enabled; }
      public void setEnabled(bool en) { state_enabled=en; }

      private void enqueueInitStorage(Microsoft.Xna.Framework.PlayerIndex P) {
      
      DOINITSTORAGE=true;
      player2init=P;
      // A selector the player cancelled before, or whose device was removed, is shown again for
      // this save or load.
      if(selectiondone && (device==null || !device.IsConnected)) ContainerSelectionRequested=selectiondone=false;
      // Blocks the calling thread, polling every 200 ms, until initStorage reports a device or
      // ends the request: the player is not signed in or cancelled the selector.
      while(!initStorage(P,titleName) && DOINITSTORAGE) { Thread.Sleep(200); }

      } 

      public bool initStorage(Microsoft.Xna.Framework.PlayerIndex P, string title) {
      bool inited=false;
          // An already connected device is reused, so the selector is not shown again.
          if (device != null && device.IsConnected) {
                DOINITSTORAGE = false;
                return true;
            }
          if (title != null && title != "") titleName=title;
          
        bool PlayerIsSignedIn = false;
        foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
        {
            if (signedInGamer.PlayerIndex == P)
            {
                PlayerIsSignedIn = true;
                
            }
        }


        // No selector is shown for a player who is not signed in, and the request ends.
        if (!PlayerIsSignedIn) { DOINITSTORAGE=false; return false; }

          // One selector request is open at a time, and only while no other Guide screen is open.
          if (!Guide.IsVisible && !ContainerSelectionRequested) { 
             ContainerSelectionRequested=true;

             result =Guide.BeginShowStorageDeviceSelector(P, null, null);
          }

        



 
          // The async result is ended only once; selectiondone guards against a second
          // EndShowStorageDeviceSelector.
          if (!selectiondone && ContainerSelectionRequested &&  result.IsCompleted) {
            device=Guide.EndShowStorageDeviceSelector(result);
            // A null device means the player cancelled the selector.
            if(device==null) inited=false;
            else inited=true;
            selectiondone=true;
            DOINITSTORAGE=false;
          }
        state_inited=inited;
        return inited;
      }
      #endregion




      #region Load

      /// <summary>
      /// Loads the game data from the current storage container.
      /// </summary>
      /// 
      public object Load(Microsoft.Xna.Framework.PlayerIndex P, Type T) {

      

      enqueueInitStorage(P);


        return Load(T);
      }
      /// <summary>
      /// Returns null when there is no device, no save file, or unreadable data; state_loaded is
      /// set on every path.
      /// </summary>
      public object Load(Type T){
        object sg=null;
        if(device !=null && device.IsConnected) {
     
        StorageContainer container=device.OpenContainer(titleName);

        // Get the path of the save game
        string filename = Path.Combine(container.Path, 
            container.TitleName + " SaveData.xml");

        // Check to see whether the save exists
        if (!File.Exists(filename)) {
          // If not, create the file
          
           FileStream file=File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);
          
          
          // Dispose the container, to commit changes
           file.Close();   container.Dispose();
          
            // A missing save counts as loaded with no data.
            state_loaded=true;
          return null;
         
        }




       
        // Open the file
        FileStream stream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read);

        XmlSerializer serializer = new XmlSerializer(T);

        // Deserialize the saved data
              
        try {
           sg = serializer.Deserialize(stream);
                }
        
        catch(Exception) {
         
        // A corrupt file or one of another type yields null instead of an exception.
        stream.Close();   container.Dispose();
           
           state_inited=true;
           state_loaded=true;       
  
           return null;
          }
          
          stream.Close();



        container.Dispose();
        }
        
        state_loaded=true;
        return sg;
    }
      #endregion

      /// <summary>
      /// Storage is set up only through Save and Load, not per frame.
      /// </summary>
      public override void Update(GameTime gameTime)
       {
        return ;
      }
    }
}
