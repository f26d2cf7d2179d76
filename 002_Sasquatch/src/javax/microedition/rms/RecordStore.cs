/*
 * Keeps a store's records as byte arrays in memory and saves them to a file named after the store.
 * The file starts with 64 four-byte ints, each the end offset of one record from the file start,
 * with 0 ending the list, and the records follow back to back from byte 256. The constructor loads
 * that file if it exists. Adding, setting and deleting change only the in-memory list, and
 * closeRecordStore rewrites the whole file, so changes are lost unless it is called.
 */
using System;
using System.Text;
using System.IO;

namespace javax.microedition.rms
{
    public class RecordStore
    {
        private static FileStream fs;
        int[] header;
        java.util.Vector db;
        /// <summary>
        /// The name of the store opened last, which listRecordStores gives; each store saves under
        /// its own name.
        /// </summary>
        static string recordStoreName;
        string name;
        public RecordStore(string StoreName)
        {
            name = recordStoreName = StoreName;
            db = new java.util.Vector();
            header = new int[64];
            // A missing file gives an empty store; the file is first written by closeRecordStore.
            if(!File.Exists(recordStoreName)) return;
            fs = File.Open(recordStoreName, FileMode.Open, FileAccess.Read);
            for (int i = 0; i < 64; i++)
            {
                byte[] b = new byte[4];
                fs.Read(b, 0, 4);
                header[i] = BitConverter.ToInt32(b, 0);
            }
            // The data starts after the 256-byte header: offsets 266 and 271 read a 10-byte record
            // and then a 5-byte one.
            int oldbPointer = 256;
            foreach (int bPointer in header)
            {

                if (bPointer == 0) break;
                byte[] buffer = new byte[(bPointer - oldbPointer)];
                fs.Read(buffer, 0, bPointer - oldbPointer);
                db.addElement(buffer);

                oldbPointer = bPointer;
            }
            fs.Close();

        }
        public int addRecord(byte[] data, int offset, int numBytes)
        {
            byte[] record = new byte[numBytes];
            Array.Copy(data, offset, record, 0, numBytes);
            // The returned id is the record's position in db, which getRecord and setRecord use.
            int myid = db.Add(record);
            return myid;
        }
        public void closeRecordStore()
        {
            // FileMode.Create replaces any existing file, so the whole store is written anew.
            fs = File.Open(name, FileMode.Create, FileAccess.ReadWrite);
            Array.Clear(header, 0, header.Length);
            int hCounter = 0;
            int length=0;
            foreach (byte[] abdata in db)
            {
                // Each entry is 256 plus all bytes so far, this record included: records of 10 and
                // 5 bytes give 266 and 271. A 65th record has no header slot and throws
                // IndexOutOfRangeException.
                header[hCounter] = abdata.Length + length+256;
                length += abdata.Length;
                hCounter++;
            }
            foreach (int a in header)
            {
                fs.Write(BitConverter.GetBytes(a), 0, 4);
            }
            foreach (byte[] ab in db)
            {
                fs.Write(ab, 0, ab.Length);
            }
            fs.Close();
        }
        public void deleteRecord(int recordId)
        {
            // Removes by position, so the ids of the records after it go down by one.
            db.removeElementAt(recordId);
        }

        public static void deleteRecordStore(string recordStoreName)
        {
            return;
        }

        public long getLastModified()
        {
            return java.lang.system.currentTimeMillis();
        }
        public string getName()
        {
            return name;
        }
        public int getNextRecordID()
        {
            return db.size();
        }
        public int getNumRecords()
        {
            return db.size();
        }
        public byte[] getRecord(int recordId)
        {
            return (byte[])db.elementAt(recordId);
        }
        public int getRecord(int recordId, byte[] buffer, int offset)
        {
            return 0;
        }
        public int getRecordSize(int recordId)
        {
            return ((byte[])db.elementAt(recordId)).GetLength(0);
        }
        public int getSize()
        {
            return 5 * 1024;
        }
        public int getSizeAvailable()
        {
            return 10 * 1024;
        }
        public int getVersion()
        {
            return 1;
        }
        private static string[] listRecordStores()
        {
            return new string[] { recordStoreName };
        }
        /// <summary>
        /// Each call builds a new instance that reloads the file, so two open instances of one
        /// store don't see each other's unsaved changes.
        /// </summary>
        public static RecordStore openRecordStore(string recordStoreName, bool createIfNecessary)
        {
            return new RecordStore(recordStoreName);
        }
        public static RecordStore openRecordStore(string recordStoreName, bool createIfNecessary, int authmode, bool writable)
        {
            return new RecordStore(recordStoreName);
        }
        public static RecordStore openRecordStore(string recordStoreName, string vendorName, string suiteName)
        {
            return new RecordStore(recordStoreName);
        }
        private void setMode(int authmode, bool writable)
        {
        }
        public void setRecord(int recordId, byte[] newData, int offset, int numBytes)
        {
            // Copies numBytes from offset; a range past the end of newData makes Array.Copy throw.
            byte[] record = new byte[numBytes];
            Array.Copy(newData, offset, record, 0, numBytes);
            db.setElementAt(record, recordId);
        }
    }
}
