/*
 * Shows a popup for each newly earned award and keeps, per gamer tag, a list of earned award names
 * and one line of free data in storage files. Game code queues award indexes through
 * notifyAwardAchieved. Update animates the head of the queue and, when the popup ends, appends
 * that award's name to the ';'-terminated list and raises a save flag. A background thread polls
 * every three seconds: it loads the current gamer's two files, writes whichever of the list or
 * data is flagged, and marks matching Awardment entries as achieved. Most state is static and
 * shared between the game thread and that worker, and LoadContent builds the arrays that Draw and
 * the worker index into.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using Sasquatch.helpers.Highscores2;

using System.Threading;
using System.IO;

namespace Sasquatch.helpers.awards
{
    /// <summary>
    /// Manages the XNA-like achievements
    /// </summary>
    public class awards : DrawableGameComponent
    {
        /// <summary>
        /// Worker thread started by the constructor and stopped by Dispose.
        /// </summary>
        private Thread thread;
        private AutoResetEvent todo;
        private Texture2D deck;
        private String deckfile;

        /// <summary>
        /// Parallel arrays by award index. awardstitle gives each award's stored name, awardsfile
        /// its medal asset, and awardstext the lines drawn in the popup; the first two text lines
        /// become the Awardment title and description.
        /// </summary>
        private String[] awardstitle;
        private String[] awardsfile;
        private String[][] awardstext;

        /// <summary>
        /// Built in LoadContent and null until then. getAllTheAwards hands out this same array, so
        /// callers see the worker's Achieved updates.
        /// </summary>
        private static Awardment[] allTheAwards;
        /// <summary>
        /// Storage container holding the files; the worker reopens it by TitleName whenever it
        /// finds it disposed.
        /// </summary>
        private StorageContainer container;
        /// <summary>
        /// Gamer tag whose files were last loaded; a different tag triggers a reload and clears the
        /// previous gamer's state.
        /// </summary>
        private String loaded;

        private Boolean isrunning;
        private SpriteBatch spriteBatch = null;

        private SoundEffect sound;
        private static Texture2D[] medals;

        private SpriteFont font;
        /// <summary>
        /// Index of the award the popup shows; it is -1 until the first notification.
        /// </summary>
        private static int achieved = -1;
        /// <summary>
        /// Updates spent on the current popup; once it has counted to 241, the next Update
        /// completes the popup.
        /// </summary>
        private static int counter;

        /// <summary>
        /// Award indexes awaiting their popup, head first; notifyAwardAchieved keeps duplicates
        /// out.
        /// </summary>
        static List<int> queue = new List<int>();
        
        /// <summary>
        /// Animation angle from 0 up to pi; its sine drives the popup's size pulse.
        /// </summary>
        static double slide;
        static bool soundplayed;

        /// <summary>
        /// paintAward turns the popup on for Update and Draw; paintDetails adds the medal and text
        /// once the angle reaches pi/2.
        /// </summary>
        static bool paintAward;
        static bool paintDetails;
        /// <summary>
        /// Requests for the worker to write the list or the data. Each stays set until its write
        /// finishes, so a write that throws is retried on the next pass; without a gamer tag the
        /// request is dropped.
        /// </summary>
        static bool doSaveAchievement;
        static bool doSaveData;
        static int distanceFromBottom = 30;

        private Rectangle pop;

        /// <summary>
        /// Earned award names, each followed by ';', as in 'A;B;'. It is null while nothing has
        /// been loaded or earned for this gamer.
        /// </summary>
        static String myAchievements;
        static String myData;
        static String player;

        /// <summary>
        /// Resets the shared list, data and queue, then starts the worker, which runs until
        /// Dispose.
        /// </summary>
        public awards(Game ga, String deckfile, String[] title, String[] awardsfile, String[][] texts)
            : base(ga)
        {
            this.deckfile = deckfile;
            this.awardsfile = awardsfile;
            this.awardstitle = title;
            this.awardstext = texts;
            this.isrunning = true;
            reset();
            thread = new Thread(Worker);
           
            thread.Start();
        }

        /// <summary>
        /// Clears the cached list, data and queue; loaded and the Achieved flags are left as they
        /// are.
        /// </summary>
        public static void reset() {
            awards.myAchievements = null;
            awards.myData = null;
            queue = new List<int>();
        }

        private void Worker()
        {
            //Just so we can move the thread to cpu 3 (main thread will use cpu 0)
            Thread.CurrentThread.SetProcessorAffinity(new[] { 3 });

            while (this.isrunning)
            {
                try
                {

                    //Let's load our achievements
                    if (awards.player != null && awards.player != "" && Storage.Instance != null && Storage.Instance.context != null && (container == null || loaded != player))
                    {
                        container = Storage.Instance.context.GetContainer();
                        if (container != null)
                        {
                            if (container.IsDisposed)
                            {
                                container = Storage.Instance.context.GetContainer().StorageDevice.OpenContainer(container.TitleName);
                            }
                            else
                                container = Storage.Instance.context.GetContainer();
                            String filename = "";
                            // Another gamer's awards and data are dropped before this one's load.
                            if (loaded != null)
                            {
                                myAchievements = myData = null;
                                for (int j = 0; j < allTheAwards.Length; j++) allTheAwards[j].Achieved = false;
                            }
                            loaded = player;
                            filename = Path.Combine(container.Path, player + "-awards");
                            // Each file is read as a single line; a missing file leaves the list
                            // or data null.
                            if (File.Exists(filename))
                            {
                                FileStream filestream = File.Open(filename, FileMode.Open, FileAccess.Read);
                                StreamReader streamreader = new StreamReader(filestream);
                                myAchievements = streamreader.ReadLine();
                                streamreader.Close();
                                filestream.Close();

                            }
                            filename = Path.Combine(container.Path, player + "-data");
                            if (File.Exists(filename))
                            {
                                FileStream filestream = File.Open(filename, FileMode.Open, FileAccess.Read);
                                StreamReader streamreader = new StreamReader(filestream);
                                myData = streamreader.ReadLine();
                                streamreader.Close();
                                filestream.Close();

                            }
                            if (myAchievements != null)
                            {
                                // Prefixing ';' turns 'Jump;Run;' into ';Jump;Run;', so ';Run;'
                                // matches, but a name that is only part of another, such as 'Ru',
                                // does not.
                                for (int j = 0; j < allTheAwards.Length; j++)
                                {
                                    // If your Awards ready contains the name of the
                                    // achievement set it to Achieved:
                                    if ((";" + myAchievements).Contains(";" + allTheAwards[j].Name + ";"))
                                    {
                                        allTheAwards[j].Achieved = true;
                                    }
                                }
                            }

                        }
                    }


                    if (doSaveAchievement && Storage.Instance != null && Storage.Instance.context != null && container != null)
                    {
                        // Without a gamer tag nothing is saved; the worker goes on with its next
                        // pass.
                        if (player == null || player == "")
                        {
                            doSaveAchievement = false;
                            // continue also skips the three-second wait at the bottom of the loop.
                            continue;
                        }
                        
                        if (container.IsDisposed)
                        {
                            container = Storage.Instance.context.GetContainer().StorageDevice.OpenContainer(container.TitleName);
                        }
                        else
                            container = Storage.Instance.context.GetContainer();

                        String filename = "";

                        filename = Path.Combine(container.Path, player + "-awards");
                        FileStream stream;
                        // An existing file is truncated and rewritten, otherwise it is created.
                        // Write adds no line break, and the loader reads one line back.
                        if (File.Exists(filename))
                            stream = File.Open(filename, FileMode.Truncate, FileAccess.Write);
                        else
                            stream = File.Create(filename);
                        StreamWriter outputFile = new StreamWriter(stream);
                   
                    outputFile.Write(myAchievements);
                        

                        outputFile.Close();
                        stream.Close();

                        // Every time you make sure our local property is true, we're
                        // also going to compare it to the achievements you just
                        // unlocked.
                        // This is to avoid having to run the game again to see that
                        // this achievement has already been achieved.
                        for (int j = 0; j < allTheAwards.Length; j++)
                        {
                            // If your Awards ready contains the name of the
                            // achievement set it to Achieved:
                            if ((";" + myAchievements).Contains(";" + allTheAwards[j].Name + ";"))
                            {
                                allTheAwards[j].Achieved = true;
                            }
                        }
                        doSaveAchievement = false;
                    }
                    if (doSaveData && Storage.Instance != null && Storage.Instance.context != null && container != null)
                    {
                        if (player == null || player == "")
                        {
                            doSaveData = false;
                            continue;
                        }
                        
                        if (container.IsDisposed)
                        {
                            container = Storage.Instance.context.GetContainer().StorageDevice.OpenContainer(container.TitleName);
                        }
                        else
                            container = Storage.Instance.context.GetContainer();
                        String filename = "";

                        filename = Path.Combine(container.Path, player + "-data");
                        FileStream stream;
                        if (File.Exists(filename))
                            stream = File.Open(filename, FileMode.Truncate, FileAccess.Write);
                        else
                            stream = File.Create(filename);
                        StreamWriter outputFile = new StreamWriter(stream);

                        outputFile.Write(myData);


                        outputFile.Close();
                        stream.Close();


                        doSaveData = false;
                    }
                    if (myAchievements != null)
                    {
                            for (int j = 0; j < allTheAwards.Length; j++)
                            {
                                // If your Awards ready contains the name of the
                                // achievement set it to Achieved:
                                if ((";" + myAchievements).Contains(";" + allTheAwards[j].Name + ";"))
                                {
                                    allTheAwards[j].Achieved = true;
                                }
                            }
                    }
                }
                catch (Exception e)
                { 
                }
                // Joining the current thread cannot complete, so this only waits three seconds;
                // Dispose can therefore block for about that long.
                Thread.CurrentThread.Join(3000);//Every 3 seconds lets see whats going on
            }
        }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(GraphicsDevice);
            this.pop = new Rectangle();
            this.sound = this.Game.Content.Load<SoundEffect>("awards/pop");
            this.font = this.Game.Content.Load<SpriteFont>("awards/pericles");
            awards.slide = 0;
            deck = this.Game.Content.Load<Texture2D>(deckfile);



            // Without medal files no awards are built, and the static arrays are left as they are.
            if (awardsfile != null)
            {
                medals = new Texture2D[awardsfile.GetLength(0)];
                allTheAwards = new Awardment[awardsfile.GetLength(0)];
                for (int j = 0; j < awardsfile.GetLength(0); j++)
                {
                    medals[j] = this.Game.Content.Load<Texture2D>(awardsfile[j]);
                    // The award name comes from awardstitle and the title and description from the
                    // first two text lines, so each awardstext entry needs at least two lines.
                    allTheAwards[j] = new Awardment(awardstitle[j], medals[j], awardstext[j][0], awardstext[j][1]);
                }


            }
        }

        public static Awardment[] getAllTheAwards()
        {
            return allTheAwards;
        }

        public override void Update(GameTime time)
        {
            // Runs only while a popup is on and the queue has an entry; the head index becomes the
            // shown award.
            if ( !paintAward || awards.queue.Count == 0)
                return;
            awards.achieved = awards.queue[0];
            // An award already in the earned list is dropped without a popup, and the next one
            // starts from a reset animation.
            if (myAchievements != null && (";" + myAchievements).Contains(";" + this.awardstitle[awards.achieved] + ";"))
            {
                   awards.queue.RemoveAt(0);
                restart();
                awards.paintAward = awards.queue.Count > 0;
                return;
            }
            
            if (!awards.soundplayed)
                this.sound.Play();
            // The angle grows by a fixed step each update and is clamped at pi. The inflation |25
            // sin|, |10 sin| peaks at pi/2, where the deck grows 25 pixels on each side
            // horizontally and 10 vertically, and shrinks back to 0 at pi.
            awards.slide += 0.05235987755982988;

            this.pop.X = (int)Math.Abs( 25f * Math.Sin(awards.slide));
            this.pop.Y = (int)Math.Abs( 10f * Math.Sin(awards.slide));
            awards.soundplayed = true;
            if (awards.slide >= Math.PI / 2)
            {
                awards.paintDetails = true;
            }
            if (awards.slide >= Math.PI)
            {
                awards.slide = Math.PI;
            }

            // Completing the popup appends the name: with myAchievements null, null + 'A;' gives
            // 'A;'. The worker then writes the list and marks the award on its next pass.
            if (counter > 240)
            {
                myAchievements += awardstitle[awards.achieved] + ";";
               awards. doSaveAchievement = true;
                awards.queue.RemoveAt(0);
                // The next queued award, if any, pops up in its turn.
                restart();
                awards.paintAward = awards.queue.Count > 0;
                return;
            }
            counter++;

        }



        public static String getAwardsAchieved()
        {
            return awards.myAchievements;
        }

        public static String getData()
        {
            return myData;
        }



        public static void setData(String data)
        {
            doSaveData = true;
            myData = data;
        }
        public static void setGamerTag(String g)
        {
            player = g;
        }




        /// <summary>
        /// Starts the popup animation over.
        /// </summary>
        static void restart()
        {
            awards.slide = 0;
            awards.soundplayed = false;
            awards.paintDetails = false;
            awards.counter = 0;
        }

        public static void notifyAwardAchieved(int a)
        {
            // Ignored when the index is already showing or queued, and when no gamer tag is set. A
            // new entry also restarts the current popup's animation and counter.
            if (achieved == a || queue.Contains(a))
                return;
            if (player != null && player != "")
            {
                restart();

                awards.paintAward = true;

                awards.achieved = a;
                awards.queue.Add(awards.achieved);
            }

        }

        public override void Draw(GameTime time)
        {
            if (!paintAward)
                return;
            this.spriteBatch.Begin();

            // The deck is centred horizontally with its bottom 30 pixels above the screen bottom.
            // The medal sits 7 pixels in from the deck corner and the text 70 across and 15 down,
            // at 20 pixels per line; only the deck and medal take the pulse inflation.
            Rectangle deckPosition = new Rectangle((GameConstants.ScreenW-deck.Width)/2, GameConstants.ScreenH - deck.Height-distanceFromBottom, deck.Width, deck.Height);
            Rectangle medalPosition = new Rectangle((GameConstants.ScreenW - deck.Width) / 2 + 7, GameConstants.ScreenH - deck.Height - distanceFromBottom + 7, medals[awards.achieved].Width, medals[awards.achieved].Height);
            Rectangle textPosition = new Rectangle( (GameConstants.ScreenW - deck.Width) / 2 + 70, GameConstants.ScreenH - deck.Height - distanceFromBottom + 15, medals[awards.achieved].Width, medals[awards.achieved].Height);
            deckPosition.Inflate(this.pop.X, this.pop.Y);
            medalPosition.Inflate(this.pop.X, this.pop.Y);
            if (paintDetails)
            {
                this.spriteBatch.Draw(medals[achieved], medalPosition, Color.White);
            }
            this.spriteBatch.Draw(deck, deckPosition, Color.White);

            if (paintDetails)
            {
                for (int j = 0; j < awardstext[awards.achieved].Length; j++)
                {
                    this.spriteBatch.DrawString(font, awardstext[awards.achieved][j], new Vector2(textPosition.X, textPosition.Y + j * 20), Color.White);
                }
            }
            this.spriteBatch.End();
        }

        protected override void Dispose(bool disposing)
        {
            // Ends the worker loop and waits for the thread, which may be inside its three-second
            // wait.
            this.isrunning = false;
            this.thread.Join();
            this.thread = null;
        }
    }
}
