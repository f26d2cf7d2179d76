using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace javax.microedition.lcdui.game
{
    /// <summary>
    /// Holds layers in paint order; index 0 is painted first, so later layers cover earlier ones.
    /// </summary>
    public class LayerManager : System.Collections.IEnumerable
    {
        List<Layer> layers;
        List<Action> updates;

        int x, y, width, height;

        /// <summary>
        /// The Layer Manager constructor.
        /// </summary>
        public LayerManager()
        {
            layers = new List<Layer>();
            updates = new List<Action>();
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return layers.GetEnumerator();
        }

        public Rectangle getViewWindow()
        {
            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Adds a layer to the end of the list. 
        /// </summary>
        /// <param name="l"></param>
        public void append(Layer l){
            layers.Add(l);
        }

        /// <summary>
        /// Inserts the specified Layer at the specified position in this LayerManager's list. 
        /// </summary>
        /// <param name="l">The Layer to insert. </param>
        /// <param name="index">The position</param>
        public void insert(Layer l, int index){
            layers.Insert(index, l);
        }

        /// <summary>
        /// Given a layer, removes it from this instance.
        /// </summary>
        /// <param name="l">Layer to remove from this layer manager.</param>
        public void remove(Layer l){
            layers.Remove(l);
        }

        /// <summary>
        /// Returns the index of the Layer in this LayerManager. 
        /// </summary>
        /// <param name="l">l - the Layer whose index is to be retrieved. </param>
        public int getLayerIndex(Layer l){
            return layers.IndexOf(l);
        }

        /// <summary>
        /// Returns the number of Layers contained in this LayerManager. 
        /// </summary>
        public int getSize(){
            return layers.Count;
        }

        /// <summary>
        /// Returns the layer at the specified position. 
        /// </summary>
        /// <param name="index">The position</param>
        public Layer getLayerAt(int index){
            return layers[index];
        }

        /// <summary>
        /// Changes a layer in this layer manager to replace a specific another layer.
        /// </summary>
        /// <param name="dest">Layer to replace with l.</param>
        /// <param name="l">Layer to replace dest.</param>
        public void changeLayer(Layer dest, Layer l){
            // If dest is not present, IndexOf returns -1 and the assignment throws.
            int index = layers.IndexOf(dest);
            layers[index] = l;
        }

        /// <summary>
        /// Sets the view window of the layer manager at the specified position and size. 
        /// </summary>
        /// <param name="x">The X coordinate of the rectangle</param>
        /// <param name="y">The Y coordinate of the rectangle</param>
        /// <param name="width">The width of the view window</param>
        /// <param name="height">The height of the view window</param>
        public void setViewWindow(int x, int y, int width, int height){
            this.x = x; this.y = y; this.width = width; this.height = height;
        }

        /// <summary>
        /// Nothing is done here, and the updates list is never filled or read.
        /// </summary>
        public void doUpdates(){
        }

        /// <summary>
        /// Renders the contents of this layer manager at the specified location 
        /// within the target graphics. 
        /// </summary>
        /// <param name="g">The target graphics object.</param>
        /// <param name="x">The X coordinate of the rendering location.</param>
        /// <param name="y">The Y coordinate of the rendering location.</param>
        public void paint(Graphics g, int x, int y){
            // The caller's clip is saved so it can be put back after painting.
            int cX = g.getClipX();
            int cY = g.getClipY();
            int cWidth = g.getClipWidth();
            int cHeight = g.getClipHeight();

            // Shifts the origin so the view window's top-left corner (this.x, this.y) lands at the
            // target point (x, y). For example, a window at 100,0 painted at 0,0 shifts by -100,0.
            g.translate(x - this.x, y - this.y);
            // The clip is set in translated coordinates, so it covers exactly the view window.
            g.setClip(this.x, this.y, width, height);
            for (int i = 0; i < layers.Count; i++)
            {
                if (layers[i].isReadyToRemoveNow())
                {
                    // Layers flagged for removal are dropped while painting. Decrementing i keeps
                    // the next layer, which shifts down into the slot, from being skipped.
                    layers.RemoveAt(i); --i;
                }else
                    layers[i].paint(g);
            }         

            // Undoes the translation exactly, so the caller's origin is restored.
            g.translate(-(x - this.x), -(y - this.y));
            g.setClip(cX, cY, cWidth, cHeight);
        }
    }

}
