/*
 * Draws a grid of tiles cut from one tile-sheet image, row by row, within the graphics clip.
 * Sprites are painted as their row comes up, so sprites and tiles interleave by row. Each cell
 * holds a byte tile index: 0 is empty and n is the nth tile of the sheet, read left to right and
 * top to bottom. Rows step by cellHeight minus overlap while tiles stay cellHeight tall, so each
 * row covers the bottom of the one above. Animated tiles swap the index for a frame chosen by a
 * per-cell counter. Cells with priority 1 are drawn one row early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace javax.microedition.lcdui.game
{
    public class TiledLayer : Layer
    {
        public int rows;
        public int columns;
        /// <summary>
        /// -1 means not yet computed; paint fills both from the first clip it sees, and
        /// setStaticTileSet sets them back to -1.
        /// </summary>
        int numdrawcols = -1;
        int numdrawrows = -1;
        public int cellWidth;
        public int cellHeight;
        public int overlap = 0;

      
        public Sprite[] sprites=null;

        Image tiles;
        static Image buffer = null;
        Graphics bufferg;
        byte[,] bufferTile;

        /// <summary>
        /// grid, gridcounter and priority are all indexed [column, row], as sized in the
        /// constructor.
        /// </summary>
        public byte[,] grid;
        /// <summary>
        /// Per-cell position in its animation sequence, advanced by the normal drawing path in
        /// paint.
        /// </summary>
        public byte[,] gridcounter;
        public byte[,] priority;
        int deltaX;
        int deltaY;

        bool blockParity = false;

        int oldStartRow = 0;
        int oldStartCol = 0;

        int startCol = 0;
        int endCol = 0;
        int startRow = 0;
        int endRow = 0;

        bool dummy = false;

        public TiledLayer(int columns, int rows, Image image, int tileWidth, int tileHeight)
        {
            if (image == null)
            {
                // A null image makes a dummy layer that paint skips; setStaticTileSet can supply a
                // sheet later.
                dummy = true;
            }
            else
            {
                dummy = false;
            }

            grid = new byte[columns, rows];
            gridcounter = new byte[columns, rows];
            priority = new byte[columns, rows];

            this.columns = columns;
            this.rows = rows;
            this.cellWidth = tileWidth;
            this.cellHeight = tileHeight;

            setWidth(cellWidth * columns);
            setHeight(cellHeight * rows);
            this.tiles = image;

            mydata = new Color[cellHeight * cellWidth];
            // A dummy layer has no tile image, so it has no colour data either.
            if (!dummy)
            {
                colordata = new Color[this.tiles.getWidth() * this.tiles.getHeight()];
                this.tiles.GetData<Color>(colordata);
            }
        }


        public override void paint(Graphics g)
        {

            
            
            if (isVisible() == false || dummy == true || g == null)
                return;

            int[] spriteColumns=null;
            int[] spriteRows = null;

            
            if (sprites != null)
            {
                spriteColumns = new int[sprites.Length];
                spriteRows = new int[sprites.Length];

                for (int i = 0; i < sprites.Length; i++)
                {
                    if (sprites[i] != null)
                    {
                        // The row uses the row step: y 100 with cellHeight 32 and overlap 8 gives
                        // row 100/24 = 4.
                        spriteColumns[i] = (int)(sprites[i].getX() / cellWidth);
                        spriteRows[i] = (int)(sprites[i].getY() / (cellHeight - overlap));
                    }
                }
            }

            float preX = getX();
            float preY = getY();


            int clipx = g.getClipX();
            int clipy = g.getClipY();

            int clipwidth = g.getClipWidth(); 
            int clipheight = g.getClipHeight(); ;
            
            // A sheet 64 pixels wide with 16-pixel cells has 4 tiles per sheet row.
            int sheetColumns=this.tiles.getWidth() / cellWidth;


            if (this.numdrawcols == -1)
            {
                // Adds one for the column cut at each edge. With clip width 1280 and cell width 48
                // this gives 26+1, plus one for the remainder of 32, so 28 columns.
                this.numdrawcols = clipwidth / cellWidth + 1;
                this.numdrawrows = clipheight / (cellHeight-overlap) + 1;
                if (clipwidth % cellWidth > 0)
                    this.numdrawcols++;
                if (clipheight % (cellHeight - overlap) > 0)
                    this.numdrawrows++;
            }
            oldStartCol = startCol;
            oldStartRow = startRow;

            // The cast applies before the division. With preX -40, clipx 0 and cell width 16,
            // startCol is 2, and deltaX later is 32-40 = -8, so column 2 starts 8 pixels left of
            // the edge.
            startCol = Math.Max(0, (int)(-preX + clipx) / this.cellWidth);
            startRow = Math.Max(0, (int)(-preY + clipy) / (this.cellHeight - overlap));

            // Clamped so a layer partly inside the clip never reads past the grid.
            endCol = Math.Min(this.startCol + this.numdrawcols, this.columns);
            endRow = Math.Min(this.startRow + this.numdrawrows, this.rows);
            
            // Starts one row above, so the first addition lands on -overlap (0 without overlap).
            int yclip = -cellHeight;
            
            for (int h = this.startRow; h < this.endRow; h++)
            {
                int xclip = -cellWidth;
                yclip += (cellHeight - overlap);
                
                // alle Sprites aus dieser Reihe rendern
                if (sprites != null)
                {
                    // setze clip regions zurück
                    g.setClip(clipx, clipy, clipwidth, clipheight);

                    // Only sprites whose row falls between startRow and endRow-1 are painted, so
                    // this layer doesn't paint a sprite outside that range.
                    for (int i = 0; i < sprites.Length; i++)
                    {
                        if (sprites[i] != null && h == spriteRows[i])
                        {
                            
                            
                            sprites[i].paint(g);
                        }
                    }
                }

                for (int w = this.startCol; w < this.endCol; w++)
                {
                    byte tile;

                    // A priority cell of the next row is drawn now, after this row's sprites. So
                    // it covers sprites of the row above, and the next row's sprites, painted
                    // later, appear over it. Normal cells are drawn after the sprites of their own
                    // row and so cover them.
                    if (h + 1 < endRow && priority[w, h + 1] == 1)
                    {
                        tile = grid[w, h + 1];

                        if (tile < 0)
                        {
                            tile = 1;
                        }
                        if (this.animatedTiles != null)
                        {
                            for (int d = 0; d < animatedTiles.size() ; d++)
                            {
                                // Each entry holds the tile index first and then its frames, as
                                // built by setAnimatedTile.
                                byte[] animseq = (byte[])(animatedTiles.elementAt(d));

                                if (animseq[0] == tile)
                                {
                                    // Shows the frame of the cell's own counter, which the
                                    // normal path advances (and wraps) when it reaches that row.
                                    tile = animseq[this.gridcounter[w, h + 1] % (animseq.Length - 1) + 1];
                                    break;
                                }
                            }
                        }
                        // xclip hasn't been advanced for this column yet, so myx is this column's
                        // x, and myy is the next row's y.
                        int myx = xclip + cellWidth;
                        int myy = yclip + (cellHeight - overlap);
                        int priorityColumn = (tile - 1) % sheetColumns;
                        int priorityRow = (tile - 1) / sheetColumns;
                        deltaX = this.startCol * cellWidth + (int)preX;
                        deltaY = startRow * (cellHeight - overlap) + (int)preY;

                        // clipRect narrows the clip to one cell, so the clip is saved here and put
                        // back after the draw.
                        int oldx = g.getClipX(), oldy = g.getClipY(), oldw = g.getClipWidth(), oldh = g.getClipHeight();

                        if (tile != 0 && priority[w, h + 1] == 1)
                        {
                            g.clipRect(myx + deltaX, myy + deltaY, cellWidth, cellHeight);
                            // The whole sheet is drawn shifted so the chosen tile lands in the
                            // clipped cell: tile 6 on a 4-wide sheet is column 1, row 1, so the
                            // sheet is offset by one cell width and one cell height.
                            g.drawImage(this.tiles, myx - priorityColumn * cellWidth + deltaX, myy - priorityRow * cellHeight + deltaY, Graphics.TOP | Graphics.LEFT);
                        }
                        g.setClip(oldx, oldy, oldw, oldh); 
                    }
                    tile = grid[w, h];

                    if (tile < 0)
                    {
                        tile = 1;
                    }
                    if (this.animatedTiles != null)
                    {
                        for (int d = 0; d < animatedTiles.size(); d++)
                        {

                            byte[] animseq = (byte[])(animatedTiles.elementAt(d));
                            if (animseq[0] == tile)
                            {
                                // The counter runs from 0 to frames-1: with 3 frames (entry length
                                // 4) a cell starting at 0 shows frame 2, then 3, then 1, and so
                                // on, moving once per paint.
                                if (gridcounter[w, h] >= (animseq.Length - 2))
                                {
                                    this.gridcounter[w, h] = 0;
                                }
                                else
                                {
                                    this.gridcounter[w, h]++;
                                }
                                tile = animseq[this.gridcounter[w, h] + 1];

                                break;
                            }
                        }
                    }

                    xclip += cellWidth;
                    int tilesX = (tile-1) % sheetColumns;
                    int tilesY = (tile-1) / sheetColumns;
                    deltaX = this.startCol * cellWidth + (int)preX;
                    deltaY = this.startRow * (cellHeight - overlap) + (int)preY;

                    // Resetting first makes clipRect cut the cell from the full clip rather than
                    // from the previous cell's clip.
                    g.setClip(clipx, clipy, clipwidth, clipheight);

                    // Priority cells are skipped here because the previous row already drew them,
                    // but for the first row shown, which has no previous row.
                    if (tile != 0 && (priority[w, h] == 0 || h == this.startRow))
                    {
                        g.clipRect(xclip + deltaX, yclip + deltaY, cellWidth, cellHeight);
                        g.drawImage(this.tiles, xclip - tilesX * cellWidth + deltaX, yclip - tilesY * cellHeight + deltaY, Graphics.TOP | Graphics.LEFT);
                    }
                    g.setClip(clipx, clipy, clipwidth, clipheight);    




                }
            }
        }
        /// <summary>
        /// No bounds check, so a range outside the grid throws; tileIndex is cast to byte, so 300
        /// is stored as 44.
        /// </summary>
        public void fillCells(int col, int row, int numCols, int numRows, int tileIndex)
        {
            for (int i = row; i < row + numRows; i++)
            {
                for (int j = col; j < (col + numCols); j++)
                {
                    this.grid[j, i] = (byte)tileIndex;
                }
            }
        }
        /// <summary>
        /// Cells outside the grid read as 0, the empty tile.
        /// </summary>
        public int getCell(int col, int row)
        {
            if (col < 0 || col >= getColumns() || row < 0 || row >= getRows())
            {
                return 0;
            }
            return this.grid[col, row];
        }
        /// <summary>
        /// Returns the row step, not the tile height.
        /// </summary>
        public int getCellHeight()
        {
            return this.cellHeight - overlap;
        }
        public int getCellWidth()
        {
            return this.cellWidth;
        }
        public int getColumns()
        {
            return this.columns;
        }
        public int getRows()
        {
            return this.rows;
        }
        public void setCell(int col, int row, int tileIndex)
        {
            this.grid[col, row] = (byte)tileIndex;
        }
        /// <summary>
        /// The grid, the layer width and height and the per-cell counters are kept; only the sheet,
        /// the cell size and the cached column and row counts change.
        /// </summary>
        public void setStaticTileSet(Image image, int tileWidth, int tileHeight)
        {
            if (image != null)
            {
                dummy = false;
                this.tiles = image;
                colordata = new Color[this.tiles.getWidth() * this.tiles.getHeight()];
                this.tiles.GetData<Color>(colordata);
            }
            else
            {
                dummy = true;
            }
            this.cellWidth = tileWidth;
            this.cellHeight = tileHeight;
            this.numdrawcols = -1;
            this.numdrawrows = -1;
            bufferTile = null;
        }



        java.util.Stack animatedTiles;

        /// <summary>
        /// Stores the tile index followed by a copy of seq; the lookup in paint stops at the first
        /// entry with a matching index.
        /// </summary>
        public void setAnimatedTile(int tile, byte[] seq)
        {
            if (this.animatedTiles == null)
            {
                this.animatedTiles = new java.util.Stack();
            }
            byte[] seqx = new byte[seq.Length+1];
            seqx[0] = (byte)tile;
            Array.Copy(seq, 0, seqx, 1, seq.Length);
            this.animatedTiles.push(seqx);
        }
        /// <summary>
        /// gridcounter keeps its values, so re-added sequences resume from the stored counters.
        /// </summary>
        public void resetAnimatedTile()
        {
            if (this.animatedTiles == null)
            {
                return;
            }
            this.animatedTiles.removeAllElements();
            this.animatedTiles = null;
        }

        /// <summary>
        /// Marks only cells that hold the tile now; a cell set later keeps its old flag, and a flag
        /// stays when the cell's tile changes.
        /// </summary>
        public void setTilePriority(int tile, byte priori)
        {
            if (this.grid == null)
            {
                return;
            }
            for (int i = 0; i < grid.GetLength(0); i++)
            {
                for (int k = 0; k < grid.GetLength(1); k++)
                {
                    if (this.grid[i, k] == tile)
                    {
                        this.priority[i, k] = priori;
                    }
                }
            }
        }

        Color[] mydata;

        Color[] colordata;

        /// <summary>
        /// Needs a tile sheet, as it reads the sheet's width. Example: cell 16x16 on a 64-wide
        /// sheet holding tile 6, so id 5, sheet row 1, column 1; row y=0 is copied from index
        /// (16+0)*64 + 16 = 1040 of colordata.
        /// </summary>
        public Color[] getPixelData(int c, int r)
        {

            int id = grid[c, r];
            id -= 1;
            // The tile's rows are copied from its place in the sheet; an empty cell (id -1) stays
            // transparent.
            Color[] pixels = new Color[cellHeight * cellWidth];
            int sheetColumns = this.tiles.getWidth() / cellWidth;
            for (int y = 0; id >= 0 && y < cellHeight; y++)
                Array.Copy(colordata, ((id / sheetColumns) * cellHeight + y) * this.tiles.getWidth() + (id % sheetColumns) * cellWidth, pixels, y * cellWidth, cellWidth);
            return pixels;
        }
       }
}
