/*
 * Static helpers for the game: one saved string in a record store, byte tile maps read from a
 * level file, and the ball's physics against the play-area edges and the brick layer. OpenSG must
 * run first, since savedata, loaddata and CloseSG all use the shared savedgame store. Phisycs
 * stores the layer in tilesLayer, which EntityPhisycs reads and edits. Wall contact goes from
 * BoundsPhysics into ReportCollisionVsWorld, which reflects the speed along the wall's normal.
 * Tile contact goes through EntityPhisycs, which maps the cell through the tiles table to a brick
 * kind, then steps, clears or blasts the cell and adds points.
 */
using System;									// Ampio spettro di tipi e argomenti.
using System.Collections.Generic;               // Interfacce e stream.
using System.IO;								// Da gestire gli input/output di file
using com.RP.custom;							// Classi usate nel gioco
using System.Linq;                              // Metodi d'estensione.
using System.Text;
using javax.microedition.rms;
using javax.microedition.lcdui.game;
using System.IO.IsolatedStorage;
using System.IO;
using javax.microedition.lcdui;

namespace com.RP.tools
{

    public class Utils : Sasquatch.helpers.Utils
    {
        static int cYStart, cYEnd, cXStart, cXEnd, cw, ch;
        public static RecordStore savedgame;
        public static string resource;
        static byte UP = 1;
        static byte LEFT = 2;
        static byte DOWN = 4;
        static byte RIGHT = 8;
        /// <summary>
        /// Letter that getTileMap adds to a level name for layer 0, 1 or 2; followed by '!', it
        /// forms the tag searched in the file, so layer 1 of a level named "L1" is looked up as
        /// "L1M!".
        /// </summary>
        static char[] ltag = new char[] { 'B', 'M', 'E' };

        public static void OpenSG(string res)
        {
            // The true argument creates the store when it does not exist.
            savedgame = RecordStore.openRecordStore(res, true);
            resource = res;
        }

        public static void CloseSG()
        {
            savedgame.closeRecordStore();
        }

        /// <summary>
        /// Overwrites the last record when the store already has records past id 1, otherwise adds
        /// a new one; failures are printed and passed on to the caller.
        /// </summary>
        public static void savedata(string save)
        {
            int id;
            // ASCII encoding turns any character above 127 into '?', so only plain ASCII text
            // comes back unchanged from loaddata.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(save);
            try
            {

                // On a fresh store the next id is 1, so id is 0 and addRecord creates record 1;
                // from then on the next id is 2, id is 1, and each save overwrites record 1.
                id = savedgame.getNextRecordID() - 1;
                if (id > 0)
                    savedgame.setRecord(id, bytes, 0, bytes.Length);
                else
                    id = savedgame.addRecord(bytes, 0, bytes.Length);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                System.Console.WriteLine(ex.StackTrace);
                throw;
            }
        }
        /// <summary>
        /// Reads the record one below the next id, the one savedata writes, and decodes it with the
        /// same ASCII encoding; a null record gives null.
        /// </summary>
        public static string loaddata()
        {
            byte[] record = null;
            int id = savedgame.getNextRecordID();
            if (id > 0)
            {
                record = savedgame.getRecord(id - 1);
            }
            if (record != null)
            {
                string save = System.Text.Encoding.ASCII.GetString(record, 0, record.Length);
                return save;
            }
            return null;
        }

        /// <summary>
        /// Scans forward from the stream's current position for levelName, then reads a width byte,
        /// a height byte and width times height cell bytes, row by row with x changing fastest,
        /// into an [x, y] array.
        /// </summary>
        static byte[,] loadLevelLayer(FileStream stream, string levelName, int mode)
        {
            int xMap, yMap;
            int toFind = 0;
            byte[] readSingle = new byte[1];

            while (true)
            {//lettura dello stream dati cercando il nome dell'oggetto
                stream.Read(readSingle, 0, 1);
                // A byte compares with a char by code value; on a mismatch the match restarts at 1
                // if the byte equals the name's first character, else at 0.
                if (readSingle[0] == levelName[toFind])
                {
                    toFind++;
                    if (toFind >= levelName.Length)//ho trovato tutti gli elementi del nome cercato
                        break;
                }
                else toFind = readSingle[0] == levelName[0] ? 1 : 0;
            }

            //due byte successivi il nome sono le dimensioni del tilemap
            xMap = (byte)stream.ReadByte();
            if (xMap < 0)
                xMap += 256;
            yMap = (byte)stream.ReadByte();
            if (yMap < 0)
                yMap += 256;

            //crea un tilemap
            byte[,] tilemap = new byte[xMap, yMap];
            byte[] cellByte = new byte[1];
            byte data = 0;
            //popola il tilemap dallo stream di input
            for (int y = 0; y < yMap; y++)
                for (int x = 0; x < xMap; x++)
                {
                    stream.Read(cellByte, 0, 1);
                    // After the mode mapping, a value of 128 becomes 18 (16|LEFT) and 129 becomes
                    // 24 (16|RIGHT); in mode 1 these come from raw bytes 127 and 128.
                    data = cellByte[0];
                    // Sprite layers shift every tile up by one so that 0 can mean no tile: a
                    // stored 0 becomes 1 and 254 becomes 255.
                    if (mode == 1)//sprite layer
                    {
                        if (data == 255)//-1 becomes 255 with the byte cast
                            tilemap[x, y] = 0;//una sprite nulla è rappresentata con indice 0
                        else tilemap[x, y] = data = (byte)(data + 1);
                    }
                    else
                        tilemap[x, y] = data;

                    //gestione slope
                    if (tilemap[x, y] == 128)//SLOPE_UP_SX
                        tilemap[x, y] = (byte)(16 | LEFT);
                    else if (tilemap[x, y] == 129)//SLOPE_DO_SX
                        tilemap[x, y] = (byte)(16 | RIGHT);
                }

            return tilemap;
        }

        /// <summary>
        /// Legge da un file lo stream dati e crea un tileMap
        /// </summary>
        public static byte[,] getTileMap(FileStream stream, string levelName, int layer)
        {
            // Layer 2 is stored raw and the others shifted; a layer outside 0-2 throws an
            // IndexOutOfRangeException on ltag.
            int mode = 1;
            if (layer == 2)//enemy rappresentati diversamente
                mode = 0;

            return loadLevelLayer(stream, levelName + ltag[layer] + "!", mode);
        }



        /// <summary>
        /// Play-area edges set by setArea; BoundsPhysics tests the sprite's left and top against
        /// the start values and its right and bottom edges against the end values.
        /// </summary>
        static int tableXstart = 0, tableYstart = 0, tableXend = 0, tableYend = 0;
        public static int dir = 1;

        /// <summary>
        /// Imposta la zona all'interno della quale il movimento della sprite è consentito
        /// </summary>
        public static void setArea(int x, int y, int right, int bottom)
        {
            tableXstart = x;
            tableYstart = y;
            tableXend = right;
            tableYend = bottom;
        }

        public static int g = 0;

        /// <summary>
        /// Tests left, right, top and bottom in that order and handles only the first edge touched,
        /// so a corner contact resolves one axis per call. The depth and the inward normal go to
        /// ReportCollisionVsWorld; the return value is always 0.
        /// </summary>
        private static int BoundsPhysics(ballclass sprite, XTiledLayer lay)
        {
            g = 0;

            int deltaOffset = 0;

            float fX = sprite.getXspeed();
            float fY = sprite.getYspeed();

            //Offset di rimbalzo da muro
            int out_x = 0;
            int out_y = 0;

            bool hasTouchedWall = false;
            //valori, per un rimbalzo più naturale
            int fProjectionX = 0;//pad>0 , pad<0
            int fProjectionY = 0;//pad>0 , pad<0
            //risoluzione collisioni da contatto
            //movimento su asse x
            if (sprite.getX() <= tableXstart)
            {//destro attuale toccato

                hasTouchedWall = true;

                fProjectionX = 1;
                // Depth past the left edge: edge 40 and x 37 give out_x 3, and fProjectionX 1
                // makes it a 3-pixel move right.
                out_x = tableXstart - (int)sprite.getX();
                sprite.gs.playSoundFX(3);
            }
            else if (sprite.getX() + sprite.getWidth() >= tableXend)
            {// sinistro attuale toccato

                hasTouchedWall = true;

                fProjectionX = -1;
                // Depth past the right edge: x 1000, width 20 and edge 1015 give out_x 5, and
                // fProjectionX -1 makes it a 5-pixel move left.
                out_x = (int)sprite.getX() + sprite.getWidth() - tableXend;
                sprite.gs.playSoundFX(3);
            }
            //movimento su asse y
            else if (sprite.getY() <= tableYstart)
            {//basso

                hasTouchedWall = true;

                fProjectionY = 1;
                out_y = tableYstart - (int)sprite.getY();
                sprite.gs.playSoundFX(3);
            }
            else if (sprite.getY() + sprite.getHeight() >= tableYend)
            {//alto

                hasTouchedWall = true;

                fProjectionY = -1;
                out_y = (int)sprite.getY() + sprite.getHeight() - tableYend;
                sprite.gs.playSoundFX(3);
            }


            // Fire shots are removed on any wall contact.
            if (hasTouchedWall && sprite.getType() == ballclass.FIRE)
            {
                sprite.setGarbage(true);
                sprite.setActive(false);
            }

            if (hasTouchedWall)
            {
                ReportCollisionVsWorld(sprite, fProjectionX * out_x, fProjectionY * out_y, fProjectionX, fProjectionY, false, false, fProjectionX, fProjectionY);
            }

            return deltaOffset;
        }

        public static int Phisycs(XTiledLayer lay, ballclass sprite)
        {
            int u = 0;
            tilesLayer = lay;
            //rimbalzo sui limiti X-Y 
            u |= BoundsPhysics(sprite, lay);
            return u;
        }

        /// <summary>
        /// Applies the effect of the last tile hit; returns true only for a power ball hitting a
        /// breakable tile.
        /// </summary>
        public static bool EntityPhisycs(ballclass sprite)
        {
            // hit[0] indexes tiles as a cell value does, and hit[1], hit[2] are the column and row
            // passed to setCell; with no hit nothing changes and false is returned.
            int[] hit = sprite.lastTileCollisionDetected();
            if (hit == null)
                return false;

            // Bricks on their last hit: any ball clears the cell and scores 100, a power ball 250
            // in all.
            if (tiles[hit[0]] == SINGLEBRICK || tiles[hit[0]] == DOUBLEBRICK1 || tiles[hit[0]] == QUADBRICK3)
            {//rimuove l'elemento

                sprite.addPoints(100);
                if (sprite.getType() == ballclass.POWERBALL)
                {
                    sprite.addPoints(150);
                    tilesLayer.setCell(hit[1], hit[2], 0);
                    ballclass.addExplosion(hit[1], hit[2]);
                }
                else
                {
                    tilesLayer.setCell(hit[1], hit[2], 0);
                }
                ballclass.addExplosion(hit[1], hit[2]);

            }
            else if (tiles[hit[0]] == DOUBLEBRICK)
            {
                if (sprite.getType() == ballclass.POWERBALL)
                {
                    sprite.addPoints(150);
                    tilesLayer.setCell(hit[1], hit[2], 0);
                    ballclass.addExplosion(hit[1], hit[2]);
                }
                else
                {
                    // Adding 6 moves the cell to its next damage stage in the tiles table: cell 1,
                    // a DOUBLEBRICK, becomes 7, a DOUBLEBRICK1, which the next hit clears.
                    tilesLayer.setCell(hit[1], hit[2], tilesLayer.getCell(hit[1], hit[2]) + 6);
                }
            }
            else if (tiles[hit[0]] == QUADBRICK || tiles[hit[0]] == QUADBRICK1 || tiles[hit[0]] == QUADBRICK2)
            {

                if (sprite.getType() == ballclass.POWERBALL)
                {
                    sprite.addPoints(300);
                    tilesLayer.setCell(hit[1], hit[2], 0);
                    ballclass.addExplosion(hit[1], hit[2]);
                }
                else
                {
                    // The same step for quad bricks: 20 becomes 26, then 32, then 38, a QUADBRICK3
                    // that the fourth hit clears; a power ball clears the first three stages at
                    // once for 300.
                    tilesLayer.setCell(hit[1], hit[2], tilesLayer.getCell(hit[1], hit[2]) + 6);
                }
            }
            else if (tiles[hit[0]] == EXPLOSIVE)
            {//manage blast

                // Any ball type sets off an explosive, scoring 500 and clearing at least the 3x3
                // block around it.
                sprite.addPoints(500);
                manageExplosion(tilesLayer, sprite, hit[1], hit[2]);

            }
            if (sprite.gs != null)
            {
                // Unbreakable tiles play sound 7 and keep their cell; every other hit plays sound
                // 3.
                if (tiles[hit[0]] != UNBRICKABLE)
                {
                    sprite.gs.playSoundFX(3);
                }
                else
                {
                    sprite.gs.playSoundFX(7);
                }
            }
            ballclass.addExplosion(hit[1], hit[2]);
            if (sprite.getType() == ballclass.FIRE)
            {
                sprite.setGarbage(true);
                sprite.setActive(false);
            }


            // A power ball reports true for any tile but an unbreakable one, and modifierResult is
            // set to the returned value.
            if (sprite.getType() == ballclass.POWERBALL && tiles[hit[0]] != UNBRICKABLE)
            {

                sprite.modifierResult = true;
                return true;
            }
            sprite.modifierResult = false;
            return false;
        }

        /// <summary>
        /// Clears the center, then visits the 3x3 block around it: each cell gets an explosion,
        /// explosive cells recurse and the rest are cleared. Clearing the center first ends the
        /// recursion, because when a neighbour's blast reaches back, that cell maps to NULL, not
        /// EXPLOSIVE; two explosives side by side clear a 4 by 3 area.
        /// </summary>
        static void manageExplosion(XTiledLayer lay, ballclass sprite, int C, int R)
        {
            sprite.gs.playSoundFX(9);
            lay.setCell(C, R, 0);

            for (int ii = -1; ii <= 1; ii++)
                for (int jj = -1; jj <= 1; jj++)
                {
                    ballclass.addExplosion(C + ii, R + jj);
                    if (tiles[lay.getCell(C + ii, R + jj)] == EXPLOSIVE)
                    {
                        manageExplosion(lay, sprite, C + ii, R + jj);
                    }
                    else
                        lay.setCell(C + ii, R + jj, 0);
                }
        }

        /*table*/
        public static int NULL = -1;
        public static int SINGLEBRICK = 0;
        public static int SLOPE_UP_SX = 1;
        public static int SLOPE_DO_SX = 2;
        public static int SLOPE_DO_DX = 3;
        public static int SLOPE_UP_DX = 4;
        public static int DOUBLEBRICK = 5;
        public static int DOUBLEBRICK1 = 6;//passato da un colpo
        public static int QUADBRICK = 7;
        public static int QUADBRICK1 = 8;//primo colpo
        public static int QUADBRICK2 = 9;//secondo..
        public static int QUADBRICK3 = 10;
        public static int UNBRICKABLE = 11;
        public static int EXPLOSIVE = 12;
        public static int BOUNCER = 213;
        public static int BONUS_X2 = 214;
        public static int BONUS_X3 = 215;
        public static int BONUS_LIGHT = 216;
        /// <summary>
        /// Maps a cell value to a brick kind: 0 empty, 1-6 and 13-19 double, 7-12 double hit once,
        /// 20-25 and 44-49 quad, 26-31, 32-37 and 38-43 quad after one, two and three hits, 50-60
        /// single, 61-62 unbreakable, 63 explosive; the blocks of six match the +6 steps in
        /// EntityPhisycs.
        /// </summary>
        public static int[] tiles = new int[] { NULL, DOUBLEBRICK, DOUBLEBRICK //2
            , DOUBLEBRICK, DOUBLEBRICK, DOUBLEBRICK, DOUBLEBRICK, DOUBLEBRICK1 //7
            , DOUBLEBRICK1, DOUBLEBRICK1, DOUBLEBRICK1,DOUBLEBRICK1,DOUBLEBRICK1,DOUBLEBRICK
            , DOUBLEBRICK, DOUBLEBRICK, DOUBLEBRICK,DOUBLEBRICK,DOUBLEBRICK,DOUBLEBRICK
            , QUADBRICK, QUADBRICK, QUADBRICK, QUADBRICK, QUADBRICK, QUADBRICK, QUADBRICK1
            , QUADBRICK1, QUADBRICK1, QUADBRICK1, QUADBRICK1, QUADBRICK1, QUADBRICK2, QUADBRICK2
            , QUADBRICK2, QUADBRICK2, QUADBRICK2, QUADBRICK2, QUADBRICK3, QUADBRICK3, QUADBRICK3
            , QUADBRICK3, QUADBRICK3, QUADBRICK3, QUADBRICK,QUADBRICK,QUADBRICK,QUADBRICK
            , QUADBRICK,QUADBRICK, SINGLEBRICK, SINGLEBRICK, SINGLEBRICK, SINGLEBRICK, SINGLEBRICK
            ,SINGLEBRICK, SINGLEBRICK, SINGLEBRICK, SINGLEBRICK, SINGLEBRICK, SINGLEBRICK,UNBRICKABLE
            , UNBRICKABLE, EXPLOSIVE };
        /// <summary>
        /// Speed set on each axis, times the sign, when ReportCollisionVsWorld runs in push mode.
        /// </summary>
        public static int PUSHFORCE = 20;

        public static int SPEED_SOUND_ACTIVATE = 500;

        /// <summary>
        /// FRICTION 0 leaves the tangent speed untouched, and BOUNCE 100 takes the normal part off
        /// twice, which turns it around with no loss.
        /// </summary>
        public static int FRICTION = 0;
        public static int BOUNCE = 100; // rimbalzo , 100 niente perdita 

        static XTiledLayer tilesLayer;

        /// <summary>
        /// Risolve la collisione della sprite con il limite del mondo
        /// </summary>
        /// <param name="px">Spostamento X in pixel</param>
        /// <param name="py">Spostamento Y in pixel</param>
        public static void ReportCollisionVsWorld(ballclass p, float px, float py, float dx, float dy, bool penetrationtest, bool push, int signx, int signy)
        {
            if (penetrationtest)
                return;

            float speedX = p.getXspeed();
            float speedY = p.getYspeed();

            // s is the speed along the unit normal (dx, dy), which splits the speed into a normal
            // part and a tangent rest: at the left edge, normal (1, 0) and speed (-3, 4) give s
            // -3, normal part (-3, 0) and tangent (0, 4).
            float s = speedX * dx + speedY * dy;
            float fNormal_Vx = s * dx;
            float fNormal_Vy = s * dy;
            float fTangent_Vx = speedX - fNormal_Vx;
            float fTangent_Vy = speedY - fNormal_Vy;

            float fFriction_X, fFriction_Y;
            float fBounce_Normal_X, fBounce_Normal_Y;
            // Only s < 0, movement into the wall, gets a bounce; a sprite already moving away
            // keeps its speed.
            if (s < 0) // see if they are already moving at each other, separating, or moving in same direction
            {
                fFriction_X = fTangent_Vx * FRICTION / 100f;
                fFriction_Y = fTangent_Vy * FRICTION / 100f;
                fBounce_Normal_X = (100 + BOUNCE) * fNormal_Vx / 100;
                fBounce_Normal_Y = (100 + BOUNCE) * fNormal_Vy / 100;
            }
            else
            {
                fBounce_Normal_Y = fBounce_Normal_X = 0;
                fFriction_X = 0;
                fFriction_Y = 0;
            }

            // The previous position (position minus speed) is shifted by the push-out, bounce and
            // friction terms, so after the move the new speed works out to speed minus bounce
            // minus friction: -3 - (-6) = 3 across, 4 unchanged along the wall.
            float fRellX = p.getX() - p.getXspeed();
            fRellX += px + fBounce_Normal_X + fFriction_X;
            float fRellY = p.getY() - p.getYspeed();
            fRellY += py + fBounce_Normal_Y + fFriction_Y;

            // Moves the sprite back inside by the depth before the new speed is read from its
            // position.
            p.move(px, py);//attraverso il muro...
            p.setXspeed(p.getX() - fRellX);
            p.setYspeed(p.getY() - fRellY);

            if (push)//se è in push mode lo spint l'utente
            {
                p.setXspeed(signx * PUSHFORCE);
                p.setYspeed(signy * PUSHFORCE);
            }

        }


        /// <summary>
        /// Moves the sprite back along (vX, vY) by about deltaoff pixels; the early return keeps a
        /// zero offset or a zero speed vector away from the division.
        /// </summary>
        public static void pushout(ballclass sprite, int deltaoff, int vX, int vY)//la prossima velocitò x,y
        {
            if (deltaoff == 0 || (vX == 0 && vY == 0))
                return;

            // Fixed point with two decimals: scale is the offset over the speed's length, times 10000.
            int module = sqrt(vX * vX + vY * vY);
            int scale = ((deltaoff * 10000) / module);

            // With vX 3, vY 4, deltaoff 10 and a module of 5, scale is 20000 and the move is (-6,
            // -8), 10 pixels back along the speed.
            int ansX = -(vX * scale / 10000);
            int ansY = -(vY * scale / 10000);
            sprite.Move(ansX, ansY);
        }
    }
}
