/*
 * Draws a framed dialog box that word-wraps a text into rows, splits the rows into pages or a
 * scrolling window, and lets the player page through or dismiss it. The constructor reads the
 * style flags, wraps the text once through compose and works out how many pages there are. paint
 * is then called once per frame: it draws the box, its tiled frame sprites and the visible rows,
 * and runs the pop-in and pop-out animation. Text may carry '#' forced line breaks and '^' codes
 * that set a color, insert a controller symbol or center a row. userinput, nextPage, prevPage,
 * setTimeout and Close only change state that the next paint call acts on, and the sprites, timer
 * and several flags are static, shared by all boxes and reset by each new one.
 */
using System;
using com.RP;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;

// //////////////////////////////////////////////////////////////////////
//
// BOXES WITH AUTOMATIC TEXT-WRAPPING
// //////////////////////////////////////////////////////////////////////
// FEATURES:
// - BOX TEXT AUTO-WRAPPING.
// - BOX TEXT TIMEOUT.
// //////////////////////////////////////////////////////////////////////

namespace com.RP.gui
{


    //box with decorated dialog
    public class messagebox
    {
        public int boxLeft;
        public int boxTop;
        public int boxW;
        public int boxH;
        /// <summary>
        /// Current drawn width and height. They start at 0 and grow toward boxW and boxH during the
        /// pop-in, or start at full size when MB_MAXIMIZED is set. paint sizes the fill, borders
        /// and frame tiles from these, not from boxW and boxH.
        /// </summary>
        int cW;
        int cH;
        String daText;
        /// <summary>
        /// Inner padding in pixels, each set to the constructor's border argument plus 3; text
        /// starts at boxLeft + borderH and boxTop + borderV.
        /// </summary>
        int borderH;
        int borderV;
        int numWords;
        int numLines;
        /// <summary>
        /// maxlines is the number of rows shown at once. numpages and curPage count pages in normal
        /// mode but first-row positions when MB_SCROLL is set; see the constructor and paint.
        /// </summary>
        int maxlines;
        int numpages;
        int curPage;
        /// <summary>
        /// hide becomes true once a closed box has finished shrinking, and from then on paint
        /// returns true without drawing; in_out is the open or closed request that drives the
        /// animation.
        /// </summary>
        bool hide;
        public bool in_out;
        uint outcolor;
        uint incolor;
        uint backcolor;
        uint shadcolor;
        uint textcolor;
        uint textshadow;
        /// <summary>
        /// rows holds the wrapped output lines with '^' codes kept and '#' removed; words is
        /// compose's working list of pieces.
        /// </summary>
        java.util.Stack rows = new java.util.Stack();
        java.util.Stack words = new java.util.Stack();
        font boxFont;
        int arcW, arcH;
        int style;
        bool interline;
        bool scroll;
        bool shadows;
        bool boxshadow;
        bool rounded;
        bool nopop;
        int boxshadow_dist;
        int textshadow_dist;
        /// <summary>
        /// Static, so one timeout is shared by all boxes, and a new box clears it.
        /// </summary>
        static long startTime;
        static long timer;
        /// <summary>
        /// These flags are static too, so constructing a second box overwrites them for the first.
        /// </summary>
        static bool buttonmode;
        static bool maximized;
        static bool nobox;
        //graphic extensions
        static Sprite corniceup, cornicedown;
        //symbols
        static Sprite sym;
        /// <summary>
        /// Frame counter for the blink effects in paint, stepped from 0 to 12 and then wrapped.
        /// </summary>
        int curDotNum;

        // * box styles * //
        public static int MB_INTERLINE = (1 << 15);
        /// <summary>
        /// Style flags are OR-ed together into the constructor's style argument, and each is tested
        /// with a bitwise and.
        /// </summary>
        public static int MB_SCROLL = (1 << 14);
        public static int MB_SHADOWS = (1 << 13);
        public static int MB_ROUNDED = (1 << 12);
        public static int MB_BOXSHADOW = (1 << 8);
        public static int MB_BUTTONMODE = (1 << 9);
        public static int MB_MAXIMIZED = (1 << 10);
        public static int MB_NOBOX = (1 << 11);
        public static int MB_NOPOP = (1 << 4); // no popping up

        /// <summary>
        /// Builds a box at (left, top). boxw is cut down to a whole number of frame tiles so the
        /// top and bottom frame rows end flush with the box: with 16-pixel tiles, 170 becomes 160.
        /// The text is wrapped here once, so it is never rewrapped later.
        /// </summary>
        public messagebox(String Text, int left, int top, int boxw, int boxh, int borderw, int borderh, javax.microedition.lcdui.font f, int style)//creazione box
        {
            // The sprites are loaded only by the first box and reused by later ones.
            if (corniceup == null)
            {
                corniceup = new Sprite(Image.createImage("box_up"), 16, 21);
            }
            if (cornicedown == null)
            {
                cornicedown = new Sprite(Image.createImage("box_dwn"), 16, 10);
            }

            if (sym == null)
            {
                sym = new Sprite(Image.createImage("xboxControllerSymbols"), 28, 25);
            }

            boxshadow_dist = 4;
            textshadow_dist = 2;
            int tileCount = boxw / corniceup.getWidth();
            boxw = tileCount * corniceup.getWidth();
            boxFont = f;
            boxLeft = left;
            boxTop = top;
            cW = 0;
            cH = 0;
            boxW = boxw;
            boxH = boxh;
            daText = Text;
            borderH = borderw + 3;
            borderV = borderh + 3;
            curPage = 0;
            arcW = 14;
            arcH = 10;
            interline = false;
            scroll = false;
            shadows = false;
            boxshadow = false;
            rounded = false;
            buttonmode = false;
            maximized = false;
            nobox = false;
            nopop = false;
            this.style = style;
            // * check for strange combination * //
            if ((style & MB_INTERLINE) > 0)
            {
                interline = true;
            }
            if ((style & MB_SCROLL) > 0)
            {
                scroll = true;
            }
            if ((style & MB_SHADOWS) > 0)
            {
                shadows = true;
            }
            if ((style & MB_ROUNDED) > 0)
            {
                rounded = true;
            }
            if ((style & MB_BOXSHADOW) > 0)
            {
                boxshadow = true;
            }
            if ((style & MB_BUTTONMODE) > 0)
            {
                buttonmode = true;
            }
            if ((style & MB_MAXIMIZED) > 0)
            {
                maximized = true;
            }
            if ((style & MB_NOBOX) > 0)
            {
                nobox = true;
            }
            if ((style & MB_NOPOP) > 0)
            {
                nopop = true;
            }

            // corniceup is loaded above, so this branch runs and boxshadow ends up false whatever
            // the style says; the frame sprite is drawn instead of a drop shadow.
            if (corniceup != null)
            {
                boxshadow = false;
            }

            // * if maximized flag is setted * //
            if (maximized)
            {
                cW = boxW;
                cH = boxH;
            }

            //compose the message (box wrapping)
            maxlines = (boxH - borderV * 2) / boxFont.getHeight() - 1;
            // maxlines is the inner height over the font height, minus one row. Example: boxH 100,
            // borderV 10 and font height 12 give 80 / 12 = 6, so 5 rows. A result of 0 is raised
            // to 1 so the page count below does not divide by zero.
            if (maxlines == 0)
            {
                maxlines++;
            }

            rows.setSize(0);
            compose(Text);

            if (!scroll)
            {
                // Page mode takes the ceiling of numLines / maxlines: 12 rows at 5 per page give
                // 2, plus 1 for the remainder, so 3 pages.
                numpages = numLines / maxlines;

                if (numLines % maxlines > 0)
                {
                    numpages++;
                }
            }
            else
            {
                // Scroll mode steps one row per page, so there are numLines - maxlines + 1 start
                // positions: 12 rows with 5 visible give 8, the last showing rows 7 to 11. Fewer
                // rows than fit leave a single position.
                numpages = (numLines + 1) - maxlines;

                if (numpages <= 0)
                {
                    numpages = 1;
                }
            }

            textcolor = 0xffffffff;
            textshadow = 0x888888aa;


            shadcolor = 0xbb444444;//ombra
            backcolor = 0xaa8800ff;//sfondo
            incolor = 0xbb00bbff;//bordo
            outcolor = 0x00000000;//bordo 2

            // in_out starts true so the first paint calls begin the pop-in; the shared timer is
            // cleared so a timeout left by an earlier box does not close this one.
            in_out = true;
            hide = false;
            timer = 0;
            startTime = 0;
        }

        public bool getStatus()
        {
            return in_out;
        }
        /// <summary>
        /// Advances one page, clamped at the last; in button mode, stepping past the last page
        /// closes the box instead.
        /// </summary>
        public void nextPage()
        {
            curPage++;

            if (curPage >= numpages)
            {
                curPage = numpages - 1;

                if (buttonmode)
                {
                    Close();
                }
            }
        }
        /// <summary>
        /// Steps back one page, never below 0.
        /// </summary>
        public void prevPage()
        {
            curPage--;

            if (curPage <= 0)
            {
                curPage = 0;
            }

        }
        /// <summary>
        /// Showing again clears hide so paint draws the box again; with the pop effect it grows
        /// back from whatever size it had shrunk to.
        /// </summary>
        public void setVisibility(bool visible)
        {
            in_out = visible;

            if (in_out)
            {
                this.hide = false;
            }
        }

        /* ------------------------------------------
Removes the '#' line breaks from a string and,
unless keepcodes is set, the '^' formatting codes.
------------------------------------------ */

        private String clearstring(String s, bool keepcodes)
        {
            // A code is three characters, '^', the code character and the one after it, except
            // '^:', which is two; the loop's own i++ supplies the last skipped step. Example: with
            // keepcodes false, "^a:Go#" becomes "Go". '#' is dropped in both modes.
            String result = "";

            for (int i = 0; i < s.Length; i++)
            {
                if ((s.ToCharArray()[i] == '^') && keepcodes == false)
                {
                    if (s.ToCharArray()[i + 1] == ':')
                    {
                        i++;
                    }
                    else
                    {
                        i = i + 2;
                    }
                }
                else
                {
                    if (s.ToCharArray()[i] != '#')
                    {
                        result += s.ToCharArray()[i];
                    }
                }
            }

            return result;
        }


        /* ------------------------------------------
Splits a word that is too wide for the box
into the word list, starting at index.
------------------------------------------ */

        private void trimTosize(String t, int index)
        {
            int chunkWidth = 0;
            int insertAt;
            String chunk = "";

            insertAt = index;

            for (int i = 0; i < t.Length; i++)
            {
                if (t.ToCharArray()[i] != '^')
                {
                    chunkWidth += boxFont.charWidth(t.ToCharArray()[i]);
                    chunk += t.ToCharArray()[i];
                }
                else
                {

                    while (t.ToCharArray()[i] != ':')
                    {
                        chunk += t.ToCharArray()[i];

                        i++;
                    }
                }

                if (chunkWidth >= (boxW - borderH * 2 - boxFont.charWidth('.') * 3))
                {


                    if (index == insertAt)
                    {
                        words.setElementAt(chunk, insertAt);
                    }
                    else
                    {
                        words.insertElementAt(chunk, insertAt);
                    }

                    insertAt++;
                }
            }
        }

        /// <summary>
        /// Splits Text into words and fills rows. Each word keeps its trailing space and each '#'
        /// ends a piece, so "Hi there#next" gives "Hi ", "there#" and "next"; rows are then built
        /// greedily from these pieces.
        /// </summary>
        private void compose(String Text)
        {
            words.setSize(0);

            int spaceAt = 0;
            int pieceStart = 0;
            while (spaceAt != -1)
            {
                try
                {
                    spaceAt = Text.IndexOf(" ", pieceStart);
                }
                catch (Exception)
                {
                    spaceAt = -1;
                }

                String toAdd;

                // The space stays in the piece so measured widths and drawn text keep the gap
                // between words.
                if (spaceAt != -1)
                {
                    toAdd = Text.Substring(pieceStart, spaceAt - pieceStart + 1);
                }
                else
                {
                    toAdd = Text.Substring(pieceStart);
                }


                int hashAt = 0;
                int partStart = 0;
                while (hashAt != -1)
                {
                    try
                    {
                        // Splits the piece at each '#', keeping the '#' on the left part so the
                        // wrapping loop below can see where a forced break goes.
                        hashAt = toAdd.IndexOf("#", partStart);
                    }
                    catch (Exception)
                    {
                        hashAt = -1;
                    }


                    if (hashAt != -1)
                    {
                        words.addElement(toAdd.Substring(partStart, hashAt - partStart + 1));
                    }
                    else
                    {
                        words.addElement(toAdd.Substring(partStart));
                    }

                    partStart = hashAt + 1;
                }

                // When spaceAt is -1 this sets pieceStart to 0, but the loop ends there.
                pieceStart = spaceAt + 1;
            }

            numWords = words.size();

            String line = "";
            String plainLine = "";

            // Wrapping is measured on plainLine, which has the codes stripped. line keeps the codes
            // for paint to read.
            int innerWidth = boxW - borderH * 2;

            for (int i = 0; i < words.size(); i++)
            {
                String word = (String)words.elementAt(i);
                String cleanword = clearstring(word, true);
                String plainWord = clearstring(word, false);

                // A row is flushed before a word that would make it reach the inner width,
                // measured on code-free text. Example: inner width 140, a row 120 wide and a word
                // 25 wide give 145 >= 140, so the word starts a new row.
                if ((boxFont.stringWidth(plainLine)) + (boxFont.stringWidth(plainWord)) >= innerWidth)
                {
                    rows.addElement(line);

                    // With MB_INTERLINE an empty row follows each text row, so every other row is
                    // blank and a page holds half as much text.
                    if (interline)
                    {
                        rows.addElement("");
                    }

                    line = "";
                    plainLine = "";
                }


                line += cleanword;
                plainLine += plainWord;

                // A word that held '#' closes its row right after being added, however short the
                // row is.
                if (word.IndexOf("#", 0) != -1)
                {
                    rows.addElement(line);

                    if (interline)
                    {
                        rows.addElement("");
                    }

                    line = "";
                    plainLine = "";
                }
            }

            // The last partial row is kept; a text ending in '#' leaves line empty, and nothing is
            // added here.
            if (line.Length > 0)
            {
                rows.addElement(line);
            }

            numLines = rows.size();
        }

        /// <summary>
        /// Stores six colors, reusing the int bits as uint: outer for the outer edge line, inner
        /// for the line one pixel inside it, background for the fill, shadow for the drop shadow.
        /// </summary>
        public void setBoxColors(int outer, int inner, int background, int shadow, int texcolor, int texshadow)
        {
            shadcolor = (uint)shadow;
            backcolor = (uint)background;
            incolor = (uint)inner;
            outcolor = (uint)outer;
            textcolor = (uint)texcolor;
            textshadow = (uint)texshadow;
        }

        /// <summary>
        /// Starts the shared countdown in milliseconds from now. While it runs, userinput ignores
        /// keys, so the box closes only when handleTimer fires or Close is called. Zero or negative
        /// seconds set no timeout.
        /// </summary>
        public void setTimeout(int seconds)
        {
            timer = seconds * 1000;
            startTime = java.lang.system.currentTimeMillis();
        }

        /// <summary>
        /// Called from paint, so the timeout is checked only while the box is being drawn; on
        /// expiry it clears the timer and starts the close animation.
        /// </summary>
        private void handleTimer()
        {
            if (timer <= 0)
            {
                return;
            }

            if (java.lang.system.currentTimeMillis() - startTime >= timer)
            {
                timer = 0;
                Close();
            }
        }
        //paint method
        //note for boxW, boxH: use odd numbers
        public bool paint(Graphics g)
        {
            // Draws one frame and returns true only once the box is hidden. Every other frame
            // returns false, including frames spent on the pop animation, during which no text is
            // drawn. Order: timeout check, shadow, fill, two border lines, frame tiles, animation
            // step, then text and the page indicator.
            int midTiles;

            if (hide)
            {
                return true;
            }
            handleTimer();

            if (!nobox)
            {
                // Without the pop effect the box is always drawn at full size.
                if (nopop)
                {
                    cW = boxW;
                    cH = boxH;
                }
                if (boxshadow)
                {
                    g.setColor(shadcolor);
                    if (rounded)
                    {
                        g.fillRoundRect(boxLeft + boxshadow_dist, boxTop + boxshadow_dist, cW, cH, arcW, arcH);
                    }
                    else
                    {
                        g.fillRect(boxLeft + boxshadow_dist, boxTop + boxshadow_dist, cW, cH);
                    }
                }
                g.setColor(backcolor);

                if (rounded)
                {
                    g.fillRoundRect(boxLeft, boxTop, cW, cH, arcW, arcH);
                }
                else
                {
                    g.fillRect(boxLeft, boxTop, cW, cH);
                }

                g.setColor(outcolor);
                if (rounded)
                {
                    g.drawRoundRect(boxLeft, boxTop, cW, cH, arcW, arcH);
                }
                else
                {
                    g.drawRect(boxLeft, boxTop, cW, cH);
                }

                // Inner border line, one pixel inside the outer one.
                g.setColor(incolor);
                if (rounded)
                {
                    g.drawRoundRect(boxLeft + 1, boxTop + 1, cW - 2, cH - 2, arcW, arcH);
                }
                else
                {
                    g.drawRect(boxLeft + 1, boxTop + 1, cW - 2, cH - 2);
                }

                // * CORNICI * //

                midTiles = cW / corniceup.getWidth() - 2;

                // midTiles counts the middle tiles between the left cap (frame 0) and right cap
                // (frame 2): cW 160 with 16-pixel tiles gives 10 - 2 = 8, and the right cap sits
                // at 9 * 16 = 144, ending at 160. Because cW is used, the frame grows and shrinks
                // with the animation, and the upper row overlaps boxTop by one pixel.
                if (corniceup != null)
                {
                    // * upper * //
                    corniceup.setPosition(boxLeft, boxTop - corniceup.getHeight() + 1);
                    corniceup.setFrame(0);
                    corniceup.paint(g);

                    for (int j = 0; j < midTiles; j++)
                    {
                        corniceup.setPosition(boxLeft + (j + 1) * corniceup.getWidth(), boxTop - corniceup.getHeight() + 1);
                        corniceup.setFrame(1);
                        corniceup.paint(g);
                    }

                    corniceup.setPosition(boxLeft + (midTiles + 1) * corniceup.getWidth(), boxTop - corniceup.getHeight() + 1);
                    corniceup.setFrame(2);
                    corniceup.paint(g);
                }

                // The lower row starts one pixel above the box's bottom edge and steps by
                // corniceup's tile width.
                if (cornicedown != null)
                {
                    // * lower * //
                    cornicedown.setPosition(boxLeft, boxTop + cH - 1);
                    cornicedown.setFrame(0);
                    cornicedown.paint(g);

                    for (int j = 0; j < midTiles; j++)
                    {
                        cornicedown.setPosition(boxLeft + (j + 1) * corniceup.getWidth(), boxTop + cH - 1);
                        cornicedown.setFrame(1);
                        cornicedown.paint(g);
                    }

                    cornicedown.setPosition(boxLeft + (midTiles + 1) * corniceup.getWidth(), boxTop + cH - 1);
                    cornicedown.setFrame(2);
                    cornicedown.paint(g);
                }

                // * show effect * //
                if (!nopop)
                {
                    // Pop-in adds half the remaining gap each frame: boxW 160 from 0 goes 80, 120,
                    // 140, 150, 155, 157. Once within 4 pixels the next branch snaps to full size,
                    // and text is drawn from the frame after that.
                    if ((in_out == true) && (boxW - 4 > cW && boxH - 4 > cH))
                    {
                        cW += (boxW - cW) / 2;
                        cH += (boxH - cH) / 2;
                        return false;
                    }
                    else if ((in_out == true) && (cW != boxW && cH != boxH))
                    {
                        cW = boxW;
                        cH = boxH;
                        return false;
                    }
                    else if (in_out == false && cW > 8 && cH > 8)
                    {
                        // Pop-out halves the size each frame while both sides exceed 8 pixels: 160
                        // goes 80, 40, 20, 10, 5, and the next frame sets hide.
                        cW -= cW / 2;
                        cH -= cH / 2;
                        return false;
                    }
                    else if (in_out == false)
                    {
                        hide = true;
                        return true;
                    }
                }
            }
            // Without the pop effect a closed box hides at once.
            if (in_out == false)
            {
                hide = true;
                return true;
            }


            // * write texts * //

            int daLines = numLines;

            // At most maxlines rows are drawn; in page mode the view starts at curPage * maxlines,
            // in scroll mode at row curPage.
            if (daLines > maxlines)
            {
                daLines = maxlines;
            }

            int lineHeight = boxFont.getHeight();

            int firstRow = 0;

            if (!scroll)
            {
                firstRow = curPage * maxlines;
            }
            else
            {
                firstRow = curPage;
            }

            int rowCount = rows.size();

            int curwidth = 0;

            for (int b = 0; b < daLines; b++)
            {
                // The last page can be short, so drawing stops at the end of rows.
                if (firstRow + b >= rowCount)
                {
                    break;
                }


                int centerthis = 0;
                String row = (String)rows.elementAt(firstRow + b);
                uint color = textcolor;

                int write_symb = -1;

                curwidth = 0;




                // Walks the row one character at a time, adding each glyph's width to curwidth so
                // characters and symbols are placed left to right from boxLeft + borderH. A color
                // set by a code lasts until the next space.
                for (int ki = row.Length, i = 0; i < ki; i++)
                {
                    char ch = row.ToCharArray()[i];

                    // A trailing space ends drawing of the row.
                    if ((i == ki - 1) && ch == ' ')
                    {
                        break;
                    }
                    if (ch == ' ')
                    {
                        color = textcolor;
                        curwidth += boxFont.charWidth(ch);
                        continue;
                    }
                    else if (ch == '^')
                    {
                        // Reads the code character: letters set the color, digits pick a symbol
                        // frame, ':' centers the row. Together with the loop's i++, i + 2 skips
                        // three characters, and the i-- for ':' makes it skip two, matching
                        // clearstring. Any other code character is skipped the same way with no
                        // effect.
                        ch = row.ToCharArray()[i + 1];

                        switch (ch)
                        {
                            case 'a':
                                color = 0xffd07700;
                                break;
                            case 'b':
                                color = 0xff008888;
                                break;
                            case 'c':
                                color = 0xff008800;
                                break;
                            //symbols
                            case '0':
                                write_symb = 0;
                                break;
                            case '1':
                                write_symb = 1;
                                break;
                            case '2':
                                write_symb = 2;
                                break;
                            case '3':
                                write_symb = 3;
                                break;
                            case ':':
                                // Shifts the row so its code-free width is centered in boxW: boxW
                                // 160, a row 100 wide and borderH 10 give 30 - 10 = 20, so the
                                // text runs from 30 to 130.
                                centerthis = ((boxW - boxFont.stringWidth(clearstring(row, false))) >> 1) - borderH;
                                i--;
                                break;
                        }
                        i = i + 2;
                        continue;
                    }





                    g.setColor(color);

                    // A pending symbol is drawn in place of the next non-space character, which is
                    // not itself drawn; the symbol's width, not the character's, is added to
                    // curwidth.
                    if (write_symb > -1)
                    {
                        sym.setFrame(write_symb);



                        sym.setPosition(boxLeft + borderH + curwidth + centerthis, boxTop + borderV + lineHeight * b);
                        sym.paint(g);

                        curwidth += sym.getWidth();

                        write_symb = -1;
                    }
                    else
                    {
                        boxFont.drawstring(g, "" + ch, boxLeft + borderH + curwidth + centerthis, boxTop + borderV + lineHeight * b);
                        curwidth += boxFont.charWidth(ch);
                    }

                }
            }
            //draw in the page
            if (numpages > 1)
            {
                // Scroll bar: a black strip at the right edge inside the border, with a thumb of
                // inner height / numpages. 80 pixels over 3 pages gives 26-pixel steps, offset by
                // curPage.
                if (!buttonmode)
                {
                    g.setColor(0x000000);
                    g.fillRect(boxLeft + boxW - borderH * 2, boxTop + borderV, borderH * 2, boxH - borderV * 2);

                    int thumbHeight = (boxH - borderV * 2) / numpages;

                    g.setColor(0xff00ff);
                    g.fillRect(boxLeft + boxW - borderH * 2 + 1, boxTop + borderV + curPage * thumbHeight + 1, borderH * 2 - 2, thumbHeight);
                }
                else
                {
                    //show dots when text for next page is still available


                    if ((firstRow + daLines) < numLines)
                    {
                        // In button mode, dots follow the last visible row while more rows remain,
                        // since curwidth still holds the width reached on that row. The loop draws
                        // curDotNum dots at dot / 4 steps, so curDotNum 6 puts dots at offsets of
                        // 0 and 1 spacer; the trail grows as curDotNum counts up and starts over
                        // when it wraps.
                        int spacer = boxFont.charWidth('.');

                        for (int dot = 0; dot < curDotNum; dot++)
                        {
                            g.setColor(0xffffffff);
                            // dot / 4 puts up to four dots in a row, one more every four frames,
                            // so they appear to grow.
                            boxFont.drawstring(g, ".", boxLeft + borderH + curwidth + dot / 4 * spacer, boxTop + borderV + lineHeight * (daLines - 1));
                        }
                    }

                }


            }

            // For frames 8 to 12 of each 13-frame cycle, symbol frame 1 is drawn centered near the
            // bottom, so it blinks; this happens whether or not there are more pages.
            if (curDotNum >= 8)
            {
                sym.setFrame(1);
                sym.setPosition(boxLeft + boxW / 2 - borderH - sym.getWidth() / 2, boxTop + boxH - borderH - boxFont.getHeight());
                sym.paint(g);
            }

            curDotNum++;

            if (curDotNum > 12)
            {
                curDotNum = 0;
            }


            return false;

        }

        /// <summary>
        /// Handles one key, and ignores every key while a timeout runs. FIRE closes on the last
        /// page and steps forward otherwise, UP and DOWN page, and KEY_B closes at once. The key
        /// buffer on BRICKS4EVER.gamecanvas is reset after each of these keys, while other keys
        /// leave it alone.
        /// </summary>
        public void userinput(int keyCode)
        {
            if (timer > 0)
            {
                return;
            }

            if ((keyCode == GameCanvas.FIRE))
            {
                if (curPage >= numpages - 1)
                {
                    Close();
                }
                else
                {
                    nextPage();
                }
                BRICKS4EVER.gamecanvas.resetKeybuff();
            }
            else if (keyCode == GameCanvas.UP)
            {
                prevPage();
                BRICKS4EVER.gamecanvas.resetKeybuff();
            }
            else if (keyCode == GameCanvas.DOWN)
            {
                nextPage();
                BRICKS4EVER.gamecanvas.resetKeybuff();
            }
            else if (keyCode == GameCanvas.KEY_B)
            {
                BRICKS4EVER.gamecanvas.resetKeybuff();
                Close();
            }




        }

        /// <summary>
        /// Only clears in_out: the box shrinks and hides over the following paint calls, so it has
        /// to keep being painted until paint returns true.
        /// </summary>
        public void Close()
        {
            in_out = false;
        }
    }
}
