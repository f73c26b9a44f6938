/*
 * Handles the editing work of the Braille edit window: rectangle selection for cut and copy
 * (optionally to the system clipboard), pasting with a live preview, undo and redo, the dot
 * intensity and pen style windows, page switching, the save prompt on close, and creating and
 * choosing tiled custom fill patterns. Each mouse tool is a short chain of handlers attached to
 * the display panel's ImageMouseDown, ImageMouseMove and ImageMouseUp events, and each handler
 * detaches itself once its step is done. Edits are drawn into both BrailleDisplayPanel.Image,
 * which is shown, and bdp.Image, which is saved. PreserveBackup and RestoreBackup let a tool draw
 * temporary previews over a stored copy. Undo history is kept as cloned bitmaps in UndoStack and
 * RedoStack, while fill editing keeps its own fillUndoStack, chosen by the fillActive flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using CyreRia;
using multipicdisplay;
using SD = System.Drawing;
using SDI = System.Drawing.Imaging;
using FHP = FirebirdHelpProvider;


namespace TelriNix
{
    /// <summary>
    /// Interaction logic for BrailleEditDisplay.xaml
    /// </summary>
    public partial class BrailleEditDisplay
    {
        #region Properties

        /// <summary>
        /// Undo history used only while fillActive is set, so steps made while drawing a 32 by 32
        /// fill pattern are pushed and popped here instead of on UndoStack;
        /// newToolStripMenuItem_Click and customFill_Closing both clear it, so each new pattern
        /// starts with an empty history.
        /// </summary>
        protected CyreRia.BoundedStack<SD.Image> fillUndoStack
        {
            get;
            set;
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Handles the selection of a square region on the Braille image
        /// this is done to copy or cut (set the member cutoperation true before calling this function
        /// 1st call: put the duplicate first point to cross check in the next call
        /// 2nd call: put the duplicate another point to cross check in the next call
        /// </summary>
        protected void Select_Start(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // This runs twice per selection because CutButton_Click and CopyButton_Click hook it
            // to both ImageMouseDown and ImageMouseUp: the press takes this first branch while
            // CircleCenter is null, and the release takes the second. CircleCenter is not cleared
            // when the selection completes, so a new selection only works after one of those click
            // handlers resets it to null.
            if (CircleCenter == null)
            {
                PreserveBackup(); // save the current image in the edit window
                //everything between this call and the next time this function is called (2nd call)
                //will be temporarily drawn
                //and restored to the stored image
                polypoints[0] = (CircleCenter = new SD.Point((e.X / 2) * 2, (e.Y / 2) * 2)).Value;

                // The anchor is snapped down to an even pixel by integer division, e.g. a press at
                // (37, 20) gives (36, 20). Unhooking the press keeps a second press from
                // restarting the selection. Select_Start stays on ImageMouseUp so that releasing
                // the button ends the selection, and Select_Move draws the outline in between.
                BrailleDisplayPanel.ImageMouseDown -=
                    new BrailleDisplay.MouseEventHandler(Select_Start);
                BrailleDisplayPanel.ImageMouseMove +=
                    new BrailleDisplay.MouseEventHandler(Select_Move);
            }
            else
            {
                // Second call: both selection handlers are detached, so the tool ends after one
                // rectangle. RestoreBackup runs before the copy so the black outline that
                // Select_Move drew is not cloned into SelectImage.
                BrailleDisplayPanel.ImageMouseMove -=
                      new BrailleDisplay.MouseEventHandler(Select_Move);
                BrailleDisplayPanel.ImageMouseUp -=
                      new BrailleDisplay.MouseEventHandler(Select_Start);
                RestoreBackup();

                // store the 2nd selected point
                polypoints[1] = new SD.Point((e.X / 2) * 2, (e.Y / 2) * 2);

                int x, y;

                // exchange coordinates to make 1st pt < 2nd pt
                if (polypoints[1].X < polypoints[0].X)
                {
                    // X and Y are swapped separately, which turns any drag direction into top-left
                    // first and bottom-right second; e.g. dragging from (40, 10) to (20, 30)
                    // leaves polypoints[0] = (20, 10) and polypoints[1] = (40, 30).
                    SD.Point temppt = new SD.Point();
                    temppt.X = polypoints[1].X;
                    polypoints[1].X = polypoints[0].X;
                    polypoints[0].X = temppt.X;
                }

                // exchange coordinates to make 1st pt < 2nd pt
                if (polypoints[1].Y < polypoints[0].Y)
                {
                    SD.Point temppt = new SD.Point();
                    temppt.Y = polypoints[1].Y;
                    polypoints[1].Y = polypoints[0].Y;
                    polypoints[0].Y = temppt.Y;
                }
                // correct coordinates of points if out of range
                if (polypoints[0].X < 0)
                {
                    // Negative values come from drags that leave the image to the left or top;
                    // they are pulled to 0 so the clone rectangle starts inside the bitmap.
                    polypoints[0].X = 0;
                }
                if (polypoints[0].Y < 0)
                {
                    polypoints[0].Y = 0;
                }
                if (polypoints[1].X > BrailleDisplayPanel.Image.Width)
                {
                    // A far corner lying past the image size is pulled back to the last pixel
                    // index of that axis.
                    polypoints[1].X = BrailleDisplayPanel.Image.Width - 1;
                }
                if (polypoints[1].Y > BrailleDisplayPanel.Image.Height)
                {
                    polypoints[1].Y = BrailleDisplayPanel.Image.Height - 1;
                }

                // size of the clipping area
                x = Math.Abs(Math.Max(polypoints[0].X, polypoints[1].X) - Math.Min(polypoints[0].X, polypoints[1].X));
                // After the swap, Max minus Min is just the second point minus the first, e.g. 40
                // − 20 = 20 pixels wide.
                y = Math.Abs(Math.Max(polypoints[0].Y, polypoints[1].Y) - Math.Min(polypoints[0].Y, polypoints[1].Y));

                //set clipping area size to 1 pixel if size was zero
                x = (x != 0) ? x : 1;
                // A zero width or height, from a click without dragging or a drag along one axis,
                // becomes 1 so the rectangle passed to Bitmap.Clone is never empty; e.g. corners
                // (10, 20) and (10, 40) give a 1 by 20 clip.
                y = (y != 0) ? y : 1;

                // take clipping image from the full size image, DUPLICATE pixelformat
                // will only affect the edit window or braileditdisplaypanel
                SelectImage = (SD.Bitmap)((SD.Bitmap)bdp.Image).Clone(new
                    SD.Rectangle(Math.Min(polypoints[0].X, polypoints[1].X), Math.Min(
                    polypoints[0].Y, polypoints[1].Y), x, y), SD.Imaging.PixelFormat.Format32bppArgb);

                // dispose the graphic object if nothing needs to be kept
                if (!clipboard_select)
                {
                    // The clip above is taken from bdp.Image, the image that gets saved, as 32-bit
                    // ARGB. SelectImage always keeps it for PasteButton_Click. When
                    // clipboard_select is set, it is also placed on the system clipboard, where
                    // PasteFromClipboard_Click can read it back. In the other branch the Graphics
                    // is created and disposed at once and draws nothing.
                    SD.Graphics.FromImage(SelectImage).Dispose();
                }
                else // otherwise set the object in de clipboard
                {
                    System.Windows.Clipboard.SetDataObject(SelectImage);
                    // Only this selection goes to the clipboard; the next plain copy does not.
                    clipboard_select = false;
                }
                // restore grid if grid was on, otherwise restore the image
                if (grid_is_on)
                {
                    // With the grid on, grid_on rebuilds the displayed image; otherwise the
                    // display is pointed straight at bdp.Image. BrailleImage then renders the
                    // result.
                    grid_on();
                }
                else
                {
                    BrailleDisplayPanel.Image = bdp.Image;
                }
                BrailleDisplayPanel.BrailleImage();
                // clear area in image if user selected cut (LIGHT GRAY)
                if (cutoperation)
                {
                    // The flag is cleared first, so the next selection copies unless
                    // CutButton_Click sets it again. The light gray rectangle is painted into both
                    // the displayed image and bdp.Image between the corrected corners; e.g. (20,
                    // 10) to (40, 30) clears a 20 by 20 area.
                    cutoperation = false;
                    SD.Graphics g = SD.Graphics.FromImage(BrailleDisplayPanel.Image);
                    // fill rectangle in with light gray, handle area selection from the right
                    // up instead of left down
                    g.FillRectangle(SD.Brushes.LightGray, Math.Min(polypoints[0].X, polypoints[1].X), Math.Min(
                        polypoints[0].Y, polypoints[1].Y), Math.Abs(Math.Max(polypoints[0].X, polypoints[1].X) - Math.Min(polypoints[0].X, polypoints[1].X)),
                        Math.Abs(Math.Max(polypoints[0].Y, polypoints[1].Y) - Math.Min(
                            polypoints[0].Y, polypoints[1].Y)));
                    g.Dispose(); // dispose object

                    // do the same for input/output image (image to be saved)
                    g = SD.Graphics.FromImage(bdp.Image);
                    g.FillRectangle(SD.Brushes.LightGray, Math.Min(polypoints[0].X, polypoints[1].X), Math.Min(
                        polypoints[0].Y, polypoints[1].Y), Math.Abs(Math.Max(polypoints[0].X, polypoints[1].X) - Math.Min(polypoints[0].X, polypoints[1].X)),
                        Math.Abs(Math.Max(polypoints[0].Y, polypoints[1].Y) - Math.Min(
                            polypoints[0].Y, polypoints[1].Y)));
                    g.Dispose(); // clear the SD object
                    bdp.Invalidate();// clear the ControlsBraille object
                    // PushUndo, UndoButton_Click and Redo_Click clone SourceImage, so it is
                    // pointed at the image holding the cleared area.
                    SourceImage = (SD.Bitmap)bdp.Image;// copy the sourceimage out of the ControlsBraille object
                    // if grid was on, re-create the new image, otherwise just display it
                    if (grid_is_on)
                    {
                        grid_on();
                    }
                    else
                    {
                        BrailleDisplayPanel.Image = bdp.Image;
                    }
                    BrailleDisplayPanel.BrailleImage();

                    // The backup is refreshed so later previews restore to the image with the area
                    // cleared, not to the image from before the cut.
                    PreserveBackup();
                }
            }
        }

        /// <summary>
        /// Draws the selection rectangle when the user is busy selecting it
        /// </summary>
        protected void Select_Move(object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            // restore original image, clear the current selection rectangle
            RestoreBackup();

            // create new current selection rectangle
            SD.Graphics g = SD.Graphics.FromImage(BrailleDisplayPanel.Image);
            // This is called on every move between the two Select_Start calls. After the restore,
            // an outline is drawn from the anchor to the raw, unsnapped cursor position, so only
            // the latest rectangle shows. Min and Max allow any drag direction, e.g. anchor (40,
            // 10) and cursor (20, 30) draw a 20 by 20 rectangle at (20, 10).
            g.DrawRectangle(new SD.Pen(SD.Brushes.Black, 1), Math.Min(polypoints[0].X, e.X), Math.Min(polypoints[0].Y, e.Y),
                            Math.Abs(Math.Max(polypoints[0].X, e.X) - Math.Min(polypoints[0].X, e.X)),
                            Math.Abs(Math.Max(polypoints[0].Y, e.Y) - Math.Min(polypoints[0].Y, e.Y)));
            g.Dispose();

            // The outline also goes into bdp.Image, which is why Select_Start restores the backup
            // before cloning the selection.
            g = SD.Graphics.FromImage(bdp.Image);
            g.DrawRectangle(new SD.Pen(SD.Brushes.Black, 1), Math.Min(polypoints[0].X, e.X), Math.Min(polypoints[0].Y, e.Y),
                            Math.Abs(Math.Max(polypoints[0].X, e.X) - Math.Min(polypoints[0].X, e.X)),
                            Math.Abs(Math.Max(polypoints[0].Y, e.Y) - Math.Min(polypoints[0].Y, e.Y)));
            g.Dispose();
        }
        /// <summary>
        /// Called when the Select Mode [Cut] button is clicked
        /// Uses the member cutoperation to make the function Select_Start cooperate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void CutButton_Click(Object sender, RoutedEventArgs e)
        {
            // Arms a cut. Select_Start is hooked to press and release, PushUndo records the image
            // before anything is cleared, and cutoperation tells Select_Start's second call to
            // clear the chosen area.
            Release_Tools();// all select functions are handled by Select_Start
            //so release them to make sure double select_start does not occur.
            polypointcount = 0; //reset for the next selection point else last point becomes the active point
            CircleCenter = null;// same for center
            PreserveBackup();
            Release_Tools();
            BrailleDisplayPanel.ImageMouseDown +=
              new BrailleDisplay.MouseEventHandler(Select_Start);//call select function when mouse is clicked
            BrailleDisplayPanel.ImageMouseUp +=
              new BrailleDisplay.MouseEventHandler(Select_Start);//another call at mouse button release

            // The undo entry is made here and not in CopyButton_Click because only a cut changes
            // the image; outside fill mode PushUndo also empties RedoStack.
            PushUndo(); //at final countdown, remember image for undo

            cutoperation = true; // if Select_Start completes, overwrite the selected area with light gray
            // this makes the selected area virtually gone
        }

        /// <summary>
        /// Command binding entry for cut. It forwards to CutButton_Click, whose RoutedEventArgs
        /// parameter accepts the ExecutedRoutedEventArgs passed in, since that type derives from
        /// it.
        /// </summary>
        public void CutKey(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            CutButton_Click(sender, e);
        }

        /// <summary>
        /// Called when the Select Mode [Copy] key is pressed
        /// Sets cutoperation = false. This allows the Select_Start function to behave like intended
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CopyKey(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            cutoperation = false; // do not cut anything
            CopyButton_Click(sender, new RoutedEventArgs());
        }


        /// <summary>
        /// Command binding for copying to the system clipboard; the work is done by
        /// CopyToClipboard_Click.
        /// </summary>
        public void CopyClipKey(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            cutoperation = false; // do not cut anything
            CopyToClipboard_Click(sender, new RoutedEventArgs());
        }

        public void CopyToClipboard_Click(Object sender, RoutedEventArgs e)
        {
            cutoperation = false;// do not cut anything
            // Select_Start reads clipboard_select when the selection finishes, so the flag is set
            // before the tool is armed.
            clipboard_select = true; // to put to the clipboard
            CopyButton_Click(sender, e);
        }

        /// <summary>
        /// Called when the Select Mode [Copy] button is clicked
        /// Sets cutoperation = false. This allows the Select_Start function to behave like intended
        /// </summary>

        protected void CopyButton_Click(Object sender, RoutedEventArgs e)
        {
            // Arms the same two-call Select_Start selection as a cut, but with no undo entry and
            // with cutoperation off. The image is left unchanged, and only SelectImage receives
            // the area, plus the clipboard when clipboard_select is set.
            Release_Tools();//release all other functions
            cutoperation = false;//nothing to be cut out of the image
            polypointcount = 0;//reset polycouner to 0
            CircleCenter = null;//reset center
            PreserveBackup();//save the image in the edit window
            Release_Tools();//release all the tools again
            //call select function

            BrailleDisplayPanel.ImageMouseDown +=
              new BrailleDisplay.MouseEventHandler(Select_Start);//pixelsnapped second call
            BrailleDisplayPanel.ImageMouseUp +=
              new BrailleDisplay.MouseEventHandler(Select_Start);//pixelsnapped 2nd event trigger
        }

        /// <summary>
        /// Command binding for pasting the last internal selection.
        /// </summary>
        public void PasteKey(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            PasteButton_Click(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// Command binding for pasting the image on the system clipboard.
        /// </summary>
        public void PasteClipKey(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            PasteFromClipboard_Click(sender, new RoutedEventArgs());
        }

        public void PasteFromClipboard_Click(Object sender, RoutedEventArgs e)
        {
            // The flag makes PasteButton_Click load SelectImage from the clipboard, and
            // PasteButton_Click clears it again.
            clipboard_select = true;
            PasteButton_Click(sender, e);
        }

        protected void PasteButton_Click(Object sender, RoutedEventArgs e)
        {
            Release_Tools();
            if (clipboard_select)
            { // clipboard selected for Paste 
                // The clipboard image is a WPF BitmapSource. It is written as a BMP into a memory
                // stream and read back as a System.Drawing bitmap that the GDI+ drawing code can
                // place. If this conversion throws a SystemException, the message is shown and
                // SelectImage keeps whatever it held before.
                try
                {
                    // create WPF BMP useable stream and put selected image in it
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                    {
                        System.Windows.Media.Imaging.BmpBitmapEncoder enc = new System.Windows.Media.Imaging.
                            BmpBitmapEncoder();
                        // transfor bmp data image from clipboard to enc data file
                        enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(System.Windows.Clipboard.GetImage()));
                        enc.Save(stream);
                        // create a clipboard image with bit map format from stream; the copy no
                        // longer needs the stream, which closes here
                        using (SD.Bitmap streamed = new SD.Bitmap(stream))
                            SelectImage = new SD.Bitmap(streamed);
                    }
                }
                catch (System.SystemException)
                {
                    System.Windows.MessageBox.Show("Could not paste from clipboard.\n"
                    + "Invalid image type");
                }
                // The flag is reset after both success and failure, so the next plain paste uses
                // the internal selection.
                clipboard_select = false;
            }
            // test if a copy or cut area had been done before
            if (SelectImage == null)
            {
                // With no earlier selection and no loaded clipboard image, nothing is hooked and
                // the paste tool stays off.
                System.Windows.MessageBox.Show("Please Copy or Cut an area first");
                return;
            }
            PreserveBackup();//PasteMouseDown restores from this snapshot
            // activate mouse event PASTE functions
            BrailleDisplayPanel.ImageMouseDown +=
              new BrailleDisplay.MouseEventHandler(PasteMouseDown);
        }

        /// <summary>
        /// First step of the paste tool. It unhooks itself so it runs only once, hooks
        /// PasteClickMove and PasteClickDone for the drag, and draws a first preview of SelectImage
        /// with its top-left corner at the snapped cursor; e.g. a press at (15, 8) places it at
        /// (14, 8).
        /// </summary>
        protected void PasteMouseDown(object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            BrailleDisplayPanel.ImageMouseMove +=
              new BrailleDisplay.MouseEventHandler(PasteClickMove);
            BrailleDisplayPanel.ImageMouseUp +=
              new BrailleDisplay.MouseEventHandler(PasteClickDone);
            BrailleDisplayPanel.ImageMouseDown -=
              new BrailleDisplay.MouseEventHandler(PasteMouseDown);

            // Each preview starts from RestoreBackup so the previous placement disappears; the
            // clip is then drawn into both the displayed image and bdp.Image, without scaling.
            if (SelectImage != null)
            {
                // restore original image (prev. stored)
                RestoreBackup();
                // draw rectangle without stretching DuplicateReset is
                // important in this case
                SD.Graphics g = SD.Graphics.FromImage(BrailleDisplayPanel.Image);
                g.DrawImage(SelectImage, new SD.Point((e.X / 2) * 2, (e.Y / 2) * 2));
                g.Dispose();

                // do the same for input/output image
                g = SD.Graphics.FromImage(bdp.Image);
                g.DrawImage(SelectImage, new SD.Point((e.X / 2) * 2, (e.Y / 2) * 2));
                g.Dispose();
                // clear control
                bdp.Invalidate();
                BrailleDisplayPanel.Invalidate();
            }

        }

        /// <summary>
        /// Repeats the preview for every move while the button is held, so the clip follows the
        /// cursor in even-pixel steps; the last position drawn is the one PasteClickDone keeps.
        /// </summary>
        protected void PasteClickMove(object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            if (SelectImage != null)
            {
                // restore original image (prev. stored)
                RestoreBackup();
                SD.Graphics g = SD.Graphics.FromImage(BrailleDisplayPanel.Image);
                g.DrawImage(SelectImage, new SD.Point((e.X / 2) * 2, (e.Y / 2) * 2));
                g.Dispose();
                // do the same for input/output image
                g = SD.Graphics.FromImage(bdp.Image);
                g.DrawImage(SelectImage, new SD.Point((e.X / 2) * 2, (e.Y / 2) * 2));
                g.Dispose();
                // clear control
                bdp.Invalidate();
                BrailleDisplayPanel.Invalidate();
            }
        }

        // second call of a mouse click event writes the final image to screen
        protected void PasteClickDone(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // On release, the placement last drawn stays in bdp.Image. PushUndo records
            // SourceImage, both drag handlers are removed, and the paste tool ends until
            // PasteButton_Click arms it again.
            PushUndo();
            BrailleDisplayPanel.ImageMouseMove -=
              new BrailleDisplay.MouseEventHandler(PasteClickMove);
            BrailleDisplayPanel.ImageMouseUp -=
              new BrailleDisplay.MouseEventHandler(PasteClickDone);
            // prevent stretching of grid
            if (grid_is_on)
            {
                grid_on();
            }
            else
            {
                BrailleDisplayPanel.Image = bdp.Image;
            }
            BrailleDisplayPanel.BrailleImage();

            // Refreshing the backup makes the pasted pixels the base that later previews restore
            // to.
            PreserveBackup();
        }

        /// <summary>
        /// Closing the window hands off to ExitClicked.
        /// </summary>
        protected void Window_Closed(Object sender, EventArgs e)
        {
             ExitClicked();
        }

        // Key bindings
        // Ctrl-R for Redo
        public void RedoKey(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Redo is ignored while fillActive is set, the same period in which
            // newToolStripMenuItem_Click disables RedoDrawing.
            if (!fillActive)
            {
                Redo_Click(sender, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Performs a Redo action on the current image
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Redo_Click(Object sender, RoutedEventArgs e)
        {
            // The current image is cloned onto UndoStack before the redo image replaces it, so
            // undo can step back again. Cloning keeps the stack entries as bitmaps separate from
            // SourceImage.
            if (RedoStack.Count > 0)
            {
                UndoStack.Push((SD.Image)SourceImage.Clone());
                SourceImage = (SD.Bitmap)RedoStack.Pop().Clone();
                bdp.Image = SourceImage;

                // bdp.Image takes the restored bitmap as the image to save. The display is rebuilt
                // through grid_on when the grid is on and shown directly otherwise.
                if (grid_is_on)
                {
                    grid_on();
                }
                else
                {
                    BrailleDisplayPanel.Image = SourceImage;
                    BrailleDisplayPanel.BrailleImage();
                }
                bdp.Invalidate();
                BrailleDisplayPanel.Invalidate();
            }
        }

        //Ctrl-Z for Undo
        public void UndoKey(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UndoButton_Click(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// Performs an Undo action on the current image
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void UndoButton_Click(Object sender, RoutedEventArgs e)
        {
            // Outside fill mode the current image goes onto RedoStack and the previous image comes
            // from UndoStack; in fill mode the previous image comes from fillUndoStack instead,
            // and fill canvases never reach the page's RedoStack. The check is on the stack that
            // is popped.
            if ((fillActive ? fillUndoStack : UndoStack).Count > 0)
            {
                if (!fillActive)
                    RedoStack.Push((SD.Image) SourceImage.Clone());
            

                if (!fillActive)
                {
                    SourceImage = (SD.Bitmap) UndoStack.Pop().Clone();
                }
                else
                {
                    if (fillUndoStack.Count > 0)
                    {
                        SourceImage = (SD.Bitmap) fillUndoStack.Pop().Clone();
                    }
                }
                bdp.Image = SourceImage;

                if (grid_is_on)
                {
                    grid_on();
                }
                else
                {
                    BrailleDisplayPanel.Image = SourceImage;
                    BrailleDisplayPanel.BrailleImage();
                }
                bdp.Invalidate();
                BrailleDisplayPanel.Invalidate();
            }
        }

        /// <summary>
        /// Does the actual pushing of a bitmap on the Undo Stack, and makes sure the Redo Stack is cleared.
        /// </summary>
        protected void PushUndo()
        {
            // Outside fill mode, a new undo entry empties RedoStack, because the old redo images
            // no longer follow from the changed image. In fill mode only fillUndoStack grows, and
            // both main stacks are left alone.
            if (!fillActive)
            {
                UndoStack.Push((SD.Image) SourceImage.Clone());
                RedoStack.Clear();
            }
            else
            {
                fillUndoStack.Push((SD.Image)SourceImage.Clone());
            }
        }

        /// <summary>
        /// Shows the edit help to the user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Help_Click(Object sender, RoutedEventArgs e)
        {
            FirebirdHelpProvider.HelpProvider.Show_Edit_Help();
        }

        /// <summary>
        /// Shows the keyboard shortcuts help to the user
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Shortcut_Click(Object sender, RoutedEventArgs e)
        {
            FirebirdHelpProvider.HelpProvider.Show_Shortcuts_Help();
        }

        //Ctrl-D for Dot Intensity
        public void DotInKey(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DotIntensity_Click(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// Allows adjusting the drawing tools so that they function with a user-defined lightness
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DotIntensity_Click(Object sender, RoutedEventArgs e)
        {
            // Create a GUI to query new dot values from the user
            DotIntensityForm df = new DotIntensityForm();
            df.Name = "Dot Intensity";
            // The dialog opens with the current intensity. Giving button1 an OK result makes that
            // button close the dialog with OK, so only that button stores the new value; any other
            // way of closing keeps dotintensity unchanged.
            df.DotIntensityUpDown1.Value = dotintensity;
            df.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            if (df.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                
                dotintensity = df.DotIntensityUpDown1.Value;
            }
        }
        /// <summary>
        /// Asks to save a changed image when this window is closing
        /// </summary>
        private void EditDisplay_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With no changes the window closes without a prompt.
            if (filechanged) // check if file was changed before asking to save
            {
                System.Windows.Forms.DialogResult dl = System.Windows.Forms.MessageBox.Show("Do you wish to save your edited Braille image first?",
                    "Save Braille image?",
                    System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                    System.Windows.Forms.MessageBoxIcon.Question);
                // Yes saves first and then lets closing go on. Cancel sets e.Cancel, which keeps
                // the window open, and returns before anything is reset. No continues without
                // saving.
                if (dl == System.Windows.Forms.DialogResult.Yes)
                {
                    filechanged = false;
                    Save_Click(sender, new RoutedEventArgs());
                    GetLabel.EnableMouseClicks();
                }
                if (dl == System.Windows.Forms.DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                // Once closing goes ahead, the change flag and the fill window state are reset and
                // the fill window is closed; this only happens inside the changed-image branch.
                filechanged = false;

                FillsWindow_Open = false;
                FillsWindow_Configured = false;
                FillsWindow.Close();
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void Page_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the list has no selection, so there is no page string to
            // load.
            if (Page.SelectedIndex == -1)
            {
                return;
            }
            // Each page string is trimmed before decoding: Substring(8, Length - 10) drops 8
            // leading and 2 trailing characters, e.g. a 30-character entry yields its characters 8
            // to 27. The same text is decoded for both the saved and the displayed image.
            bdp.Image = BrailleDisplay.InputToImage
                (prnPages[Page.SelectedIndex].Substring(8, (prnPages[Page.SelectedIndex].Length - 10)));

            BrailleDisplayPanel.Image = BrailleDisplay.InputToImage(prnPages[Page.SelectedIndex].Substring(8, (prnPages[Page.SelectedIndex].Length-10)));
            // Clearing UndoStack keeps undo from reaching images made on another page.
            // PreserveBackup makes the new page SourceImage and the base for previews, and PushUndo
            // then records it.
            UndoStack.Clear();
            PreserveBackup();
            PushUndo();
        }

        // Key binding for the custom fill window
        public void CustomFillKey(Object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Command binding for the custom fill toggle.
            CustomFill_Click(sender, new RoutedEventArgs());
        }

        private void CustomFill_Click(object sender, RoutedEventArgs e)
        {
            // Toggle: when the item is already checked, fill use is turned off and the fill button
            // goes back to white. If the fill form is visible, it is hidden and its
            // customFill_Closing is invoked, which reaches customFill_Closing below through the
            // subscription made on opening.
            if (CustomFill.IsChecked) 
            {
                CustomFill.IsChecked = false;
                FillSelected = false;
                FillButton1.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Colors.White);
                if (!customForm.Visible) return;
                customForm.Hide();
                customForm.customFill_Closing(sender, e);
                return;
            }
            // Opening subscribes to the fill form's four events, which customFill_Closing removes
            // again. It also detaches the panel's MouseEnter handler until then.
            CustomFill.IsChecked = true;

            customForm.customFill_Closing += new EventHandler(customFill_Closing);
            customForm.newFill += new EventHandler(newToolStripMenuItem_Click);
            customForm.saveDialog += new EventHandler(imageSave);
            customForm.name_Selected += new EventHandler(selectedName);
            BrailleDisplayPanel.MouseEnter -= new EventHandler(BrailleDisplayPanel_MouseEnter);

            //Holds the current values for embossable area and zoom for fill creation
            tempEmbossableArea = EmbossableArea;
            tempZoom = BrailleDisplayPanel.Zoom;
            // EmbossableArea and zoom are saved so customFill_Closing can restore them. The
            // embossable area is set to 32 by 32, the size of the canvas
            // newToolStripMenuItem_Click creates.
            EmbossableArea = new System.Windows.Point(32, 32);

            customForm.Show();

            // Fill patterns are kept in a Fills folder under the user's local application data.
            // The folder is created when missing so Directory.GetFiles does not throw.
            string basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                       + @"\Fills";
            
            if (!System.IO.Directory.Exists(basePath)) System.IO.Directory.CreateDirectory(basePath);
            customForm.fileNames.Items.Clear();
            string[] fileList = System.IO.Directory.GetFiles(basePath, "*.ETCfill");

            if (fileList.Length != 0)
            {
                // iterate through the local appdata folder for all files with the .ETCfill extension
                foreach (string file in fileList)
                {
                    // Splitting on the directory separator and taking the last piece leaves the
                    // bare file name, e.g. a path ending in Fills\dots.ETCfill gives dots.ETCfill.
                    // selectedName later joins that name back onto the folder path.
                    string[] name = file.Split(new string[] { System.IO.Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.None);
                    customForm.fileNames.Items.Add(name[name.Length - 1]);
                }

                // When any fill exists, the list is sorted and its first entry selected; with
                // none, the list stays empty.
                customForm.fileNames.Sorted = true;
                customForm.fileNames.SelectedIndex = 0;
            }
            customForm.Focus();
        }

        private void selectedName(object sender, EventArgs e)
        {
            // Runs when a fill name is chosen. Unless a new fill is being drawn, the current image
            // is recorded first. The choice then leaves fill editing mode and re-enables redo.
            if (!newactive)
                PushUndo();
            fillActive = false;
            RedoDrawing.IsEnabled = true;
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                     + @"\Fills";
            // An empty list means no saved fill exists, so the user is told how to create one and
            // nothing is loaded.
            if (customForm.fileNames.Items.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("There are no fills to select" + Environment.NewLine
                              + "Click the Custom Fill button to create a New fill");
                return;
            }
            // The chosen file is loaded and wrapped in a tiling TextureBrush, so filled areas
            // repeat the pattern across their whole extent. FillSelected and the red fill button
            // mark the fill as on.
            SD.Bitmap customImage = (SD.Bitmap)SD.Image.FromFile(path + "\\" + customForm.fileNames.SelectedItem,true);
            texture = new SD.TextureBrush(customImage);
            texture.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
            // The brush holds its own copy, so the file is released for a later save.
            customImage.Dispose();
            FillButton1.ToolTip = "Fill On";
            FillSelected = true;
            FillButton1.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Colors.Red);
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // PushUndo runs before fillActive is set, so the page image goes onto UndoStack, from
            // which customFill_Closing takes it back. fillUndoStack then starts empty for the new
            // pattern, and redo is disabled while the pattern is drawn.
            PushUndo();
            FillSelected = false;
            FillButton1.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Colors.White);
            fillUndoStack.Clear();
            fillActive = true;
            newactive = true;
            RedoDrawing.IsEnabled = false;

            // Creates a new drawing surface and prevents clicking of dots
            SourceImage = CreateSource(new System.Windows.Media.Imaging.WriteableBitmap
                (32, 32, 96, 96,
                System.Windows.Media.PixelFormats.Bgra32, System.Windows.Media.Imaging.BitmapPalettes.BlackAndWhite));

            // The 32 by 32 canvas from CreateSource becomes SourceImage, bdp.Image gets its own
            // copy, and a zoom of 4.5 enlarges the small canvas for drawing.
            bdp.Image = new SD.Bitmap(SourceImage);
            UpdateInterface();
            if (grid_is_on)
            {
                grid_on();
            }
            else
            {
                BrailleDisplayPanel.Image = bdp.Image;
            }
            BrailleDisplayPanel.Zoom = 4.5f;
        }

        private void imageSave(object sender, EventArgs e)
        {
            // Saving only applies to a fill drawn since newToolStripMenuItem_Click; with newactive
            // clear, the call does nothing.
            if (!newactive)
                return;

            // Create directory if it doesn't exist
            string basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
               + @"\Fills";
            if (!System.IO.Directory.Exists(basePath)) System.IO.Directory.CreateDirectory(basePath);

            // Gets custom name for file

            string fileName = Microsoft.VisualBasic.Interaction.InputBox("File Name", "Save Fill", "",
                customForm.Location.X, customForm.Location.Y);

            // InputBox returns an empty string when cancelled or left blank, and that skips the
            // save. Otherwise bdp.Image is written as PNG data under the .ETCfill extension, e.g.
            // the name waves gives waves.ETCfill. The list is then rebuilt the same way
            // CustomFill_Click builds it, so the new fill appears.
            if (bdp.Image != null && newactive && fileName.Length != 0)
            {
                bdp.Image.Save(basePath + "\\"  + fileName + ".ETCfill", SD.Imaging.ImageFormat.Png);
            }

            customForm.fileNames.Items.Clear();
            string[] fileList = System.IO.Directory.GetFiles(basePath, "*.ETCfill");
            if (fileList.Length != 0)
            {
                // iterate through the local appdata folder for all files with the .ETCfill extension
                foreach (string file in fileList)
                {
                    string[] name = file.Split(new string[] { System.IO.Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.None);
                    customForm.fileNames.Items.Add(name[name.Length - 1]);
                }

                customForm.fileNames.Sorted = true;
                customForm.fileNames.SelectedIndex = 0;
            }
        }

        private void customFill_Closing(object sender, EventArgs e)
        {
            // Runs when the fill form closes. CustomFill is unchecked only when the first list
            // entry is the selected one.
            if (customForm.fileNames.SelectedIndex == 0)
            {
                CustomFill.IsChecked = false;
            }
            fillActive = false;
            // Removing with new delegates works because C# compares delegates by target and
            // method, so these lines detach exactly the handlers that CustomFill_Click added.
            customForm.customFill_Closing -= new EventHandler(customFill_Closing);
            customForm.newFill -= new EventHandler(newToolStripMenuItem_Click);
            customForm.saveDialog -= new EventHandler(imageSave);
            customForm.name_Selected -= new EventHandler(selectedName);
            fillUndoStack.Clear();
            RedoDrawing.IsEnabled = true;
            // Restore to previous values for fill creation
            EmbossableArea = tempEmbossableArea;
            // When a fill was drawn in this session, SourceImage still holds that canvas. It
            // becomes the tiling brush, and the fill is switched on before the page image is
            // brought back.
            if (newactive)
            {
                texture = new SD.TextureBrush(SourceImage);
                texture.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
                FillButton1.ToolTip = "Fill On";
                FillSelected = true;
                FillButton1.Background = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Colors.Red);
            }

            // Remove dark boarders
            if (UndoStack.Count > 0 && newactive)
            {
                // UndoStack is popped to bring back an earlier image. Entries that are exactly 64
                // by 64 are popped past until another size turns up or the stack runs out.
                SourceImage = (SD.Bitmap)UndoStack.Pop().Clone();
                while (SourceImage.Height == 64 && SourceImage.Width == 64 && UndoStack.Count > 0)
                {
                    SourceImage = (SD.Bitmap)UndoStack.Pop().Clone();
                }
            }
            // newactive is cleared before the image is shown, so a later imageSave or selectedName
            // treats the drawing session as over.
            newactive = false;
            bdp.Image = SourceImage;

            if (grid_is_on)
            {
                grid_on();
            }
            else
            {
                BrailleDisplayPanel.Image = SourceImage;
                BrailleDisplayPanel.BrailleImage();
            }
            bdp.Invalidate();
            BrailleDisplayPanel.Invalidate();
            // MouseEnter, detached when the fill form opened, is attached again, and the zoom
            // saved at that time is restored.
            BrailleDisplayPanel.MouseEnter += new EventHandler(BrailleDisplayPanel_MouseEnter);
            BrailleDisplayPanel.Zoom = tempZoom;
        }

        // Pen style window
        public void PenStyle_Click(object sender, RoutedEventArgs e)
        {
            // PenStyle works as a toggle. With no window open, a PenStyles window is created with
            // its two events hooked; otherwise the open window is asked to close.
            if (pstyle == null)
            {
                pstyle = new PenStyles();
                pstyle.sendStyle += new EventHandler(getStyle);
                pstyle.closeStyles += 
                    new System.Windows.Forms.FormClosingEventHandler(closeStyles);
                pstyle.Show();
                pstyle.Focus();
            }
            else
            {
                pstyle.Focus();
                pstyle.close_Penstyles();
                
                // closeStyles sets pstyle to null, so if it has already run during
                // close_Penstyles, the unhooking is skipped.
                if (pstyle != null)
                {
                    pstyle.sendStyle -= new EventHandler(getStyle);
                    pstyle.closeStyles -=
                        new System.Windows.Forms.FormClosingEventHandler(closeStyles);
                }
                PenStyle.IsChecked = false;
                pstyle = null;
            }
        }

        private void getStyle(object sender, EventArgs e)
        {
            // The window passes the chosen DashStyle as the sender object, and it is unboxed here
            // into penStyle.
            penStyle = (System.Drawing.Drawing2D.DashStyle)sender;
        }

        private void closeStyles(object sender, FormClosingEventArgs e)
        {
            //This is needed to make the button behave as a toggle button
            //without this the window will not open
            PenStyle.IsChecked = false;
          
            //Since the window will automatically discard any button clicks that are not from the
            //visible button we need a way to get the window to close once a click hits the button
            // while the window is open (without having to click again)
            if (!closedclick)
            {
                // On the first closing only, closedclick is set and PenStyle_Click is re-entered
                // while pstyle is still set, so it takes its closing branch and unhooks both
                // events. This method does not clear closedclick, so later closings go straight to
                // clearing pstyle.
                closedclick = true;
                PenStyle_Click(sender, new RoutedEventArgs());
            }
            pstyle = null;
        }
        #endregion
    }
}
