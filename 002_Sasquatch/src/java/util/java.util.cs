/*
 * Gives ArrayList Java-style method names: Vector maps each call onto an ArrayList member, and
 * Stack builds push, pop and peek on Vector with the last element as the top.
 */
using javax.microedition.lcdui;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
namespace java.util{
    /// <summary>
    /// Java-style vector methods on top of ArrayList.
    /// </summary>
    public class Vector : System.Collections.ArrayList
    {
        public Vector(){}

        public void addElement(object ob){
            Add(ob);
        }
        public void insertElementAt(object ob,int p){
            Insert(p,ob);
        }
        public void setElementAt(object ob,int p){
            // Replaces by removing then inserting at p, so p must already be a valid index below
            // Count.
            RemoveAt (p);Insert(p,ob);
        }
        public void removeElement(object ob){
            Remove (ob);
        }
        public void removeElementAt(int p)
        {
            RemoveAt (p);
        }
        public object elementAt(int p){
            // An index at or past Count returns null instead of throwing; a negative index still
            // reaches the indexer and throws.
            if(p>=Count){return null;}
            return this[p];
        }
        public int size(){
            return Count;
        }
        public void setSize(int v){
            // Truncates to v elements, or pads with nulls up to v.
            if(v<Count){RemoveRange(v,Count-v);}
            while(Count<v){Add(null);}
            // Capacity is cut to the new count, e.g. setSize(3) on five items keeps items 0 to 2
            // with capacity 3.
            TrimToSize();
        }
        public void removeAllElements(){
            Clear();
        }
        public bool isEmpty(){
            if (Count==0) {return true;}return false;
        }
        public bool empty(){
            return isEmpty();
        }
        public bool contains(object o){
            return Contains(o);
        }
    }
    /// <summary>
    /// Java-style stack with push, pop and peek.
    /// </summary>
    public class Stack : Vector{
        public Stack(){}
        public void push(object ob){addElement(ob);}
        /// <summary>
        /// The stack must be non-empty: otherwise size()-1 is -1 and the indexer throws.
        /// </summary>
        public object pop(){object o=elementAt(size()-1); removeElementAt(size()-1); return o;}
        public object peek(){object o=elementAt(size()-1); return o;}
    }
}
