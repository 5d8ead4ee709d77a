/*
 * Lets the user reorder the items of a WPF ListBox by dragging them with the mouse. A dropped item
 * is moved or inserted in the list's ObservableCollection ItemsSource, or the computed indices are
 * handed to ProcessDrop subscribers instead. Assigning ListBox subscribes preview mouse and drag
 * events. A left press records the pressed index and position. A mouse move past the drag
 * threshold builds a ghost adorner and an insertion-line adorner, starts a background loop that
 * repositions them and auto-scrolls on the dispatcher, and then runs the blocking DoDragDrop. The
 * drop handler reads the IsDragToNext and IsDragToFirst flags that this loop sets, and uses them
 * to turn the hovered index into a target index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.CompilerServices;
using Dravoto.CustomControls;
using Common.Properties;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Resources;

namespace Common
{
    /// <summary>
    /// Item types must be classes because items are cast with 'as' and tested against null
    /// throughout.
    /// </summary>
    public class DragDropManager<TItemType> where TItemType : class
    {
        /// <summary>
        /// Set by the mouse-down handlers when the press landed on an item, and cleared once a drag
        /// starts; CanStartDragOperation requires it.
        /// </summary>
        private bool _canDrag = false;
        /// <summary>
        /// Ghost image of the dragged container; it exists only between InitializeAdornerLayer and
        /// FinishDragOperation.
        /// </summary>
        private DragAdorner _dragAdorner;
        /// <summary>
        /// Insertion-line adorner built from the line image resource; ListBoxScroll shows, hides
        /// and positions it.
        /// </summary>
        private DragAdorner _dragAdonerLine;
        private double _adornerOpacity = 0.7;
        /// <summary>
        /// Index of the item pressed with the left button, or -1 when the press missed every item;
        /// threshold, ghost placement and reselection all read it.
        /// </summary>
        private int _selectedIndex = -1;
        private TItemType _itemUnderCursor;
        private ListBox _listBox;
        /// <summary>
        /// Press position in ListBox coordinates; it is set to a far-off point when the press
        /// missed every item.
        /// </summary>
        private Point _mouseDownPosition;
        private bool _showAdorner = true;
        /// <summary>
        /// Background loop that runs only while DoDragDrop is blocking inside
        /// ListBoxPreviewMouseMove.
        /// </summary>
        private Thread _scrollThread;

        /// <summary>
        /// A manager built this way does nothing until ListBox is assigned.
        /// </summary>
        public DragDropManager()
        {
        }

        /// <summary>
        /// Assigns through the ListBox setter, which subscribes the handlers and sets AllowDrop.
        /// </summary>
        public DragDropManager(ListBox listBox)
            : this()
        {
            this.ListBox = listBox;
        }

        public DragDropManager(ListBox listBox, double opacity)
            : this(listBox)
        {
            // Written to the field directly, so the setter's in-drag check does not apply here.
            this._adornerOpacity = opacity;
        }

        public DragDropManager(ListBox listBox, bool showAdorner)
            : this(listBox)
        {
            // Also written to the field directly, after the chained constructor has already
            // attached the handlers.
            this._showAdorner = showAdorner;
        }

        /// <summary>
        /// Gets/sets the opacity of the drag adorner. This property has no effect 
        /// if ShowDragAdorner is false.
        /// </summary>
        public double AdornerOpacity
        {
            get { return _adornerOpacity; }
            set
            {
                // The adorners take their opacity once, when a drag starts, so a change mid-drag
                // is refused rather than half applied.
                if (this.IsDragInProgress)
                    throw new InvalidOperationException("Cannot set opacity while dragging");

                if (value < 0.0 && value > 1.0)
                    throw new ArgumentOutOfRangeException("AdornerOpacity", value, "Value must be between 0 and 1");

                _adornerOpacity = value;
            }
        }

        /// <summary>
        /// Gets whether a drag is underway.
        /// </summary>
        public bool IsDragInProgress
        {
            // True from InitializeDragOperation until FinishDragOperation, which spans the whole
            // blocking DoDragDrop call.
            get;
            private set;
        }

        /// <summary>
        /// Gets/sets the ListBox on which drag operations are managed.
        /// </summary>
        public ListBox ListBox
        {
            get
            {
                return _listBox;
            }
            set
            {
                // Swapping lists mid-drag would leave the cleanup code working on a different
                // ListBox than the one being dragged from.
                if (this.IsDragInProgress)
                    throw new InvalidOperationException("Cannot set ListBox while dragging");

                // The old list is detached first so one manager never listens to two lists;
                // assigning null only detaches.
                if (this._listBox != null)
                {
                    // Removal works with freshly created delegates because delegate equality
                    // compares target and method.
                    this._listBox.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(ListBoxPreviewMouseLeftButtonDown);
                    this._listBox.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(ListBoxPreviewMouseRightButtonDown);
                    this._listBox.PreviewMouseMove -= new MouseEventHandler(ListBoxPreviewMouseMove);

                    this._listBox.DragOver -= new DragEventHandler(ListBoxDragOver);
                    this._listBox.DragLeave -= new DragEventHandler(ListBoxDragLeave);
                    this._listBox.DragEnter -= new DragEventHandler(ListBoxDragEnter);
                    this._listBox.Drop -= new DragEventHandler(ListBoxDrop);
                }

                this._listBox = value;

                if (this._listBox != null)
                {
                    // WPF raises DragEnter, DragOver and Drop only on elements with AllowDrop set.
                    if (!this._listBox.AllowDrop)
                    {
                        this._listBox.AllowDrop = true;
                    }

                    // Preview (tunneling) events let the manager see presses and moves before the
                    // item content and the ListBox's own bubbling handlers do.
                    this._listBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListBoxPreviewMouseLeftButtonDown);
                    this._listBox.PreviewMouseRightButtonDown +=new MouseButtonEventHandler(ListBoxPreviewMouseRightButtonDown);
                    this._listBox.PreviewMouseMove += new MouseEventHandler(ListBoxPreviewMouseMove);

                    this._listBox.DragOver += new DragEventHandler(ListBoxDragOver);
                    this._listBox.DragLeave += new DragEventHandler(ListBoxDragLeave);
                    this._listBox.DragEnter += new DragEventHandler(ListBoxDragEnter);
                    this._listBox.Drop += new DragEventHandler(ListBoxDrop);
                }
            }
        }

        /// <summary>
        /// When any handler is attached, the drop handler leaves the collection untouched and
        /// reports the Effects the handler sets.
        /// </summary>
        public event EventHandler<ProcessDropEventArgs<TItemType>> ProcessDrop;

        /// <summary>
        /// Gets/sets whether to display the drag adorner.
        /// </summary>
        public bool ShowAdorner
        {
            get { return _showAdorner; }
            set
            {
                if (this.IsDragInProgress)
                    throw new InvalidOperationException("Cannot set adorner while dragging");

                _showAdorner = value;
            }
        }

        /// <summary>
        /// Computes the target index from the hovered item and the flags set by ListBoxScroll, then
        /// moves, inserts or delegates.
        /// </summary>
        void ListBoxDrop(object sender, DragEventArgs e)
        {
            // Clears the hover marking before any early return.
            if (this.ItemUnderDragCursor != null)
                this.ItemUnderDragCursor = null;
            // Every early return below therefore reports no effect.
            e.Effects = DragDropEffects.None;

            TItemType data = null;

            // If the payload is not registered under TItemType's name, each format present is
            // tried and the first value that casts is taken; this covers, for example, an instance
            // of a derived class stored under its own type name.
            if (!e.Data.GetDataPresent(typeof(TItemType)))
            {
                string[] files = e.Data.GetFormats();
                for (int i = 0; i < files.Length; i++)
                {
                    data = e.Data.GetData(files[i]) as TItemType;
                    if (data != null)
                        break;
                }
            }
            else
            {
                data = e.Data.GetData(typeof(TItemType)) as TItemType;
            }

            // Data of any other kind is ignored.
            if (data == null)
                return;

            var itemsSource = this._listBox.ItemsSource as ObservableCollection<TItemType>;

            // Thrown only for a drop carrying a TItemType, since foreign data returned above.
            if (itemsSource == null)
                throw new Exception("Listbox managed by DragDropManager must have its ItemSource property set to an ObservableCollection");

            // -1 means the item came from outside this list, so it will be inserted rather than
            // moved.
            int oldIndex = itemsSource.IndexOf(data);
            // -1 when the cursor is over no realized container, for example over empty space below
            // the last item.
            int newIndex = this.IndexUnderDragCursor;

            // IsDragToNext means the cursor was in the lower half of the hovered item, so the
            // target becomes the slot after it.
            if (this.IsDragToNext && newIndex <= _listBox.Items.Count - 1)
            {
                if (newIndex != 0 || oldIndex != 0)
                    ++newIndex;
            }

            // Move removes before inserting, so a target below the old position shifts up by one.
            // Example: for A B C D E, dragging B (1) into D's lower half gives 3, then 4, then 3;
            // Move(1,3) yields A C D B E.
            if(newIndex > 0 && oldIndex > -1 && newIndex > oldIndex)
                --newIndex;

            // Dropping an item back onto its own slot changes nothing.
            if (oldIndex == newIndex && oldIndex > -1)
                return;

            // Off every item: an empty list takes 0; IsDragToFirst (cursor within 2 px of the top)
            // takes 0; otherwise a move goes to the last index and an insert appends at Count.
            if (newIndex < 0)
            {
                if (itemsSource.Count == 0)
                    newIndex = 0;
                else if (this.IsDragToFirst)
                {
                    newIndex = 0;
                }
                else
                    newIndex = oldIndex > -1 ? itemsSource.Count - 1 : itemsSource.Count;
            }

            if (this.ProcessDrop != null)
            {
                // The handler receives the list's own collection and can apply any of the indices
                // or ignore them.
                ProcessDropEventArgs<TItemType> args = new ProcessDropEventArgs<TItemType>(itemsSource, data, oldIndex, newIndex, e.AllowedEffects);
                this.ProcessDrop(this, args);
                // Effects stays None unless the handler sets it, and it becomes DoDragDrop's
                // return value in PerformDragOperation.
                e.Effects = args.Effects;
            }
            else
            {
                if (oldIndex > -1)
                    itemsSource.Move(oldIndex, newIndex);
                else
                    itemsSource.Insert(newIndex, data);
                // Reported as None even after a successful move, so PerformDragOperation's
                // reselection does not run in this path.
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Positions the ghost before making it visible, so it does not appear at its last location
        /// first.
        /// </summary>
        void ListBoxDragEnter(object sender, DragEventArgs e)
        {
            if (this._dragAdorner != null && this._dragAdorner.Visibility != Visibility.Visible)
            {
                this.UpdateDragAdornerLocation();
                this._dragAdorner.Visibility = Visibility.Visible;
            }
        }

        void ListBoxDragLeave(object sender, DragEventArgs e)
        {
            // DragLeave also bubbles up from child elements, so the adorners are hidden only when
            // the cursor is outside the ListBox's drawn bounds.
            if (!IsMouseOver(this._listBox))
            {
                if (this.ItemUnderDragCursor != null)
                    this.ItemUnderDragCursor = null;

                if (this._dragAdorner != null)
                    this._dragAdorner.Visibility = Visibility.Collapsed;
                if (_dragAdonerLine != null)
                    this._dragAdonerLine.Visibility = Visibility.Collapsed;
            }
        }

        void ListBoxDragOver(object sender, DragEventArgs e)
        {
            // Move is always offered while over the list, whatever the payload.
            e.Effects = DragDropEffects.Move;

            int index = this.IndexUnderDragCursor;

            // Updates the hover marking on the container under the cursor, or clears it when there
            // is none.
            this.ItemUnderDragCursor = index < 0 ? null : this.ListBox.Items[index] as TItemType;
        }

        /// <summary>
        /// Runs the whole drag synchronously: DoDragDrop blocks until drop or cancel, so everything
        /// after it is cleanup.
        /// </summary>
        void ListBoxPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!CanStartDragOperation)
                return;

            // Forces selection back to the pressed item, because PerformDragOperation drags
            // SelectedItem.
            if (this._listBox.SelectedIndex != this._selectedIndex)
                this._listBox.SelectedIndex = this._selectedIndex;
            if (this._listBox.SelectedItem == null)
                return;

            // Null when the container has not been generated, in which case no drag starts.
            ListBoxItem itemToDrag = this.GetListBoxItem(this._listBox.SelectedIndex);

            if (itemToDrag == null)
                return;

            // Both adorners are skipped together when ShowDragAdornerResolved is false; every
            // later use checks the fields for null.
            AdornerLayer myGhostLayer = this.ShowDragAdornerResolved ? this.InitializeAdornerLayer(itemToDrag) : null;
            AdornerLayer myAdornerLine = this.ShowDragAdornerResolved ? this.InitializeAdornerLayer() : null;

            // Must precede DoDragDrop so that IsDragInProgress locks the setters and _canDrag
            // blocks a second start.
            this.InitializeDragOperation(itemToDrag);

            _scrollThread = new Thread(ListBoxScroll);
                
            this.UpdateDragAdornerLocation();

            // The loop marshals its work onto the dispatcher, which DoDragDrop's modal loop keeps
            // servicing while it blocks.
            _scrollThread.Start();

            this.PerformDragOperation();

            // Ends the positioning loop once the drag has finished.
            _scrollThread.Abort();

            // The item state and ghost are cleared first, then the line adorner, which lives in
            // its own layer reference.
            this.FinishDragOperation(itemToDrag, myGhostLayer);
            this.FinishDragOperation(myAdornerLine);
        }

        /// <summary>
        /// A right press never starts a drag, since CanStartDragOperation needs the left button; a
        /// right press off every item clears selection and state, just like a left press.
        /// </summary>
        void ListBoxPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            int index = this.IndexUnderDragCursor;
            this._canDrag = index > -1;
            if (!_canDrag)
            {
                _mouseDownPosition = new Point(-100000, 100000);
                this._selectedIndex = -1;
                this._listBox.SelectedItem = null;
                // Moves keyboard focus to the ListBox itself.
                this._listBox.Focus();
                
            }
        }

        void ListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on the list's scroll bars are left to the scroll bar.
            if (this.IsMouseoverScrollBar)
            {
                this._canDrag = false;
                return;
            }

            // Presses on an enabled TextBox or ComboBox, or while a focused ComboBox is open, are
            // left for editing; the check may also select the item under the cursor.
            if (this.IntoTextBoxDrop)
            {
                this._canDrag = false;
                return;
            }

            int index = this.IndexUnderDragCursor;

            this._canDrag = index > -1;

            if (this._canDrag)
            {
                // Start point used by HasCursorLeftDragTreshold.
                this._mouseDownPosition = MouseUtilities.GetMousePosition(this._listBox);
                this._selectedIndex = index;
                // With exactly Ctrl or exactly Shift held, selection is left to the ListBox for
                // multi-select; other combinations, such as Ctrl+Shift, still select the pressed
                // item.
                if (Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Shift)
                {
                    this._listBox.SelectedItem = this._listBox.Items[index];
                }
            }
            else
            {
                _mouseDownPosition = new Point(-100000, 100000);
                this._selectedIndex = -1;
                this._listBox.SelectedItem = null;
                this._listBox.Focus();
            }
        }

        private AdornerLayer InitializeAdornerLayer(ListBoxItem itemToDrag)
        {
            //create the visual for the adorner
            VisualBrush brush = new VisualBrush(itemToDrag);
            // A VisualBrush paints the container's live rendering at its RenderSize, so the ghost
            // mirrors the item's current look.
            this._dragAdorner = new DragAdorner(this._listBox, itemToDrag.RenderSize, brush);

            //opacity
            this._dragAdorner.Opacity = this.AdornerOpacity;

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this._listBox);
            layer.Add(this._dragAdorner);

            //save starting point, used later when determining drag threshold
            this._mouseDownPosition = MouseUtilities.GetMousePosition(this._listBox);

            return layer;
        }

        /// <summary>
        /// Builds the insertion line from a resource bitmap: it is saved as PNG into memory and
        /// decoded as a WPF BitmapImage.
        /// </summary>
        private AdornerLayer InitializeAdornerLayer()
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(Resources.line_1);
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // A fresh stream over the bytes is used because Save leaves ms positioned at its end,
            // while ToArray copies everything regardless of position.
            bi.StreamSource = new MemoryStream(ms.ToArray());
            bi.EndInit();

            // The line is as wide as the first item's container (or the dragged item's when the
            // first has none) and as tall as the image.
            ListBoxItem firstElem = GetListBoxItem(0) ?? GetListBoxItem(_selectedIndex);
            Rect bounds = VisualTreeHelper.GetDescendantBounds(firstElem);
            double width = bounds.Width;

            ImageBrush brush = new ImageBrush(bi);
            // The height comes from the decoded image in device-independent units.
            this._dragAdonerLine = new DragAdorner(this._listBox, new System.Windows.Size(width, bi.Height), brush);

            //opacity
            this._dragAdonerLine.Opacity = this.AdornerOpacity;

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this._listBox);
            layer.Add(this._dragAdonerLine);

            return layer;
        }

        private void InitializeDragOperation(ListBoxItem itemToDrag)
        {
            this.IsDragInProgress = true;
            // Prevents mouse moves during the drag from starting a second drag.
            this._canDrag = false;

            //set bool property for item since we can't databind to those
            ListBoxItemDragState.SetIsBeingDragged(itemToDrag, true);
        }

        private void PerformDragOperation()
        {
            // The data object itself is the payload, and ListBoxDrop locates it with IndexOf.
            TItemType selectedItem = this._listBox.SelectedItem as TItemType;
            DragDropEffects allowedEffects = DragDropEffects.Move | DragDropEffects.Link;
            // Reselects only when the drop reported an effect; within this list that happens only
            // through a ProcessDrop handler.
            if (DragDrop.DoDragDrop(this._listBox, selectedItem, allowedEffects) != DragDropEffects.None)
            {
                this._listBox.SelectedItem = selectedItem;
            }
        }

        private bool ShowDragAdornerResolved
        {
            get
            {
                // An opacity of 0 is treated the same as turning the adorner off.
                return this.ShowAdorner && this.AdornerOpacity > 0;
            }
        }

        /// <summary>
        /// Places both adorners. Horizontally they follow the cursor's travel since the press.
        /// Vertically they sit at the dragged container's top plus the cursor's vertical travel;
        /// for example, a top of 40, a press at y 50 and the cursor at 80 give 70.
        /// </summary>
        private void UpdateDragAdornerLocation()
        {
            if (this._dragAdorner != null)
            {
                Point ptCursor = MouseUtilities.GetMousePosition(this.ListBox);

                double left = ptCursor.X - this._mouseDownPosition.X;
                // try to match the cursor position during the drag operation

                //Get position in the listbox first.
                ListBoxItem item = GetListBoxItem(_selectedIndex);
                // A container scrolled out of view is gone, and the ghost keeps its place.
                if (item != null)
                {
                    Point itemPosition = item.TranslatePoint(new Point(0, 0), ListBox);

                    //Get the distance from the mouse location to the start of the item container
                    //  and add that to the item start position in the list box
                    double top = itemPosition.Y + ptCursor.Y - this._mouseDownPosition.Y;
                    this._dragAdorner.SetOffsets(left, top);
                }
            }

            // Same formula for the line; ListBoxScroll then repositions it on every pass.
            if (_dragAdonerLine != null)
            {
                Point ptCursor = MouseUtilities.GetMousePosition(this.ListBox);

                double left = ptCursor.X - this._mouseDownPosition.X;
                // try to match the cursor position during the drag operation

                //Get position in the listbox first.
                ListBoxItem item = GetListBoxItem(_selectedIndex);
                if (item != null)
                {
                    Point itemPosition = item.TranslatePoint(new Point(0, 0), this.ListBox);

                    //Get the distance from the mouse location to the start of the item container
                    //  and add that to the item start position in the list box
                    double top = itemPosition.Y + ptCursor.Y - this._mouseDownPosition.Y;
                    this._dragAdonerLine.SetOffsets(left, top);
                }
            }
        }

        /// <summary>
        /// Walks up from the hit element, using visual parents and falling back to logical parents
        /// for non-visual content such as text elements.
        /// </summary>
        private bool IsMouseoverScrollBar
        {
            get
            {
                Point ptMouse = MouseUtilities.GetMousePosition(this._listBox);

                // search for a scroll bar among the hit results
                var elHit = VisualTreeHelper.HitTest(this._listBox,
                    ptMouse);
                if (elHit == null) return false;

                DependencyObject el = elHit.VisualHit;
                while (el != null)
                {
                    if (el is ScrollBar)
                    {
                        return true;
                    }

                    if (el is Visual || el is Visual3D)
                        el = VisualTreeHelper.GetParent(el);
                    else
                        el = LogicalTreeHelper.GetParent(el);
                }

                return false;
            }
        }

        /// <summary>
        /// Compares the cursor, relative to the target, with the target's own descendant bounds; a
        /// null target counts as not hovered.
        /// </summary>
        private bool IsMouseOver(Visual target)
        {
            if (target == null)
                return false;

            var bounds = VisualTreeHelper.GetDescendantBounds(target);
            Point mousePos = MouseUtilities.GetMousePosition(target);
            return bounds.Contains(mousePos);
        }

        /// <summary>
        /// Cheap checks run first. The IsMouseOver check also rejects a missing container before
        /// HasCursorLeftDragTreshold measures that container.
        /// </summary>
        private bool CanStartDragOperation
        {
            get
            {
                if (Mouse.LeftButton != MouseButtonState.Pressed)
                    return false;

                if (!this._canDrag)
                    return false;

                if (this._selectedIndex == -1)
                    return false;

                if (!this.IsMouseOver(this.GetListBoxItem(this._selectedIndex)))
                    return false;

                if (!this.HasCursorLeftDragTreshold)
                    return false;

                if (this.IntoTextBoxDrop)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// A focused ComboBox decides on its own: true only while its dropdown is open, with no hit
        /// test. Otherwise the first TextBox or ComboBox above the hit element decides, and a
        /// disabled one returns false at once.
        /// </summary>
        private bool IntoTextBoxDrop
        {
            get
            {
                if (Keyboard.FocusedElement is ComboBox)
                {
                    var combobox = (ComboBox)Keyboard.FocusedElement;
                    if (combobox.IsDropDownOpen)
                    {
                        return true;
                    }
                    return false;
                }
                Point ptMouse = MouseUtilities.GetMousePosition(this._listBox);

                // search for a textBox or combobox among the hit results

                var elHit = VisualTreeHelper.HitTest(this._listBox,
                    ptMouse);
                if (elHit == null) return false;

                DependencyObject el = elHit.VisualHit;
                while (el != null)
                {
                    if (el is TextBox)
                    {
                        var textBox = (TextBox)el;
                        if (textBox.IsEnabled)
                        {
                            // Selecting the hovered item here makes clicking into an item's text
                            // box select that item.
                            if (IndexUnderDragCursor != -1)
                                this._listBox.SelectedItem = this.ListBox.Items[IndexUnderDragCursor];
                            return true;
                        }
                        else
                            return false;
                    }
                    if (el is ComboBox)
                    {
                        var comboBox = (ComboBox)el;
                        if (comboBox.IsEnabled)
                        {
                            return true;
                        }
                        else
                            return false;
                    }

                    if (el is Visual || el is Visual3D)
                        el = VisualTreeHelper.GetParent(el);
                    else
                        el = LogicalTreeHelper.GetParent(el);
                }

                return false;
            }
        }

        /// <summary>
        /// Clears the drag flag, the hover marking and the ghost; the ghost is removed only through
        /// the layer it was added to.
        /// </summary>
        private void FinishDragOperation(ListBoxItem draggedItem, AdornerLayer layer)
        {
            //remove bool property for item
            ListBoxItemDragState.SetIsBeingDragged(draggedItem, false);

            this.IsDragInProgress = false;

            if (this.ItemUnderDragCursor != null)
                this.ItemUnderDragCursor = null;

            //remove the adorner    
            if (layer != null && _dragAdorner != null)
            {
                layer.Remove(_dragAdorner);
                _dragAdorner = null;
            }
        }

        /// <summary>
        /// Removes the line adorner from its layer and drops the reference.
        /// </summary>
        private void FinishDragOperation(AdornerLayer layer)
        {
            //remove the adorner    
            if (layer != null && _dragAdonerLine != null)
            {
                layer.Remove(_dragAdonerLine);
                _dragAdonerLine = null;
            }
        }

        /// <summary>
        /// Moving the marking from A to B: pass 0 clears A's container, pass 1 stores B and sets
        /// its container. Setting null only clears. Containers that are not generated are skipped.
        /// </summary>
        private TItemType ItemUnderDragCursor
        {
            get { return _itemUnderCursor; }
            set
            {
                // For a class-constrained type parameter, == compares references, so an equal but
                // distinct object still counts as a change.
                if (_itemUnderCursor == value)
                    return;

                for (int passLimit = 0; passLimit < 2; ++passLimit)
                {
                    // should get here twice, first pass clears old, then sets new

                    if (passLimit == 1)
                        _itemUnderCursor = value;

                    if (_itemUnderCursor != null)
                    {
                        ListBoxItem item = this.GetListBoxItem(_itemUnderCursor);

                        if (item != null)
                            ListBoxItemDragState.SetIsBeingDragged(item, passLimit == 1);
                    }
                }
            }
        }

        /// <summary>
        /// The threshold is a rectangle centred on the press, 2 × MinimumHorizontalDragDistance
        /// wide and 2 × min(MinimumVerticalDragDistance, distance to the nearer item edge) tall;
        /// the drag starts once the cursor leaves it.
        /// </summary>
        private bool HasCursorLeftDragTreshold
        {
            get
            {
                if (_selectedIndex < 0)
                {
                    return false;
                }

                ListBoxItem item = GetListBoxItem(_selectedIndex);
                Rect bounds = VisualTreeHelper.GetDescendantBounds(item);
                // The press is converted into item coordinates so its distance to the item's top
                // and bottom edges can be measured.
                Point ptInItem = this._listBox.TranslatePoint(_mouseDownPosition, item);

                // In case the cursor is at the top a bottom of the ListBoxItem
                // we want to make the vertical threshold very small so that dragging
                // upwards or downwards is cancelled, so we use the minimum value  
                // from the top and bottom edge of the ListBoxItem
                // to calculate the threshold rectangle.

                double topOffset = Math.Abs(ptInItem.Y);
                double btmOffset = Math.Abs(bounds.Height - ptInItem.Y);
                double vertOffset = Math.Min(topOffset, btmOffset);

                double width = SystemParameters.MinimumHorizontalDragDistance * 2;
                // Example: with a vertical minimum of 4 and a press 1 px below the item top, the
                // height is 2, so the rectangle spans the press ± 1 px.
                double height = Math.Min(SystemParameters.MinimumVerticalDragDistance, vertOffset) * 2;
                Size szDragThreshold = new Size(width, height);

                Rect rect = new Rect(_mouseDownPosition, szDragThreshold);
                rect.Offset(szDragThreshold.Width / -2, szDragThreshold.Height / -2);
                Point ptInListBox = MouseUtilities.GetMousePosition(this._listBox);

                return !rect.Contains(ptInListBox);
            }
        }

        /// <summary>
        /// Loops on the background thread, and each pass runs synchronously on the UI thread at
        /// Render priority. It only stops when the thread is ended after DoDragDrop returns.
        /// </summary>
        private void ListBoxScroll()
        {
            if (this._selectedIndex < 0)
                return;

            bool scrolling = true;
            while (scrolling)
            {
                Action act = new Action(() => {
                    // The flags are reset on every pass so that ListBoxDrop sees only the latest
                    // position.
                    IsDragToFirst = false;
                    IsDragToNext = false;
                    if (_dragAdonerLine != null)
                    {
                        this._dragAdonerLine.Visibility = Visibility.Hidden;
                    }

                    Point ptCursor = MouseUtilities.GetMousePosition(this.ListBox);
                    Rect bounds = VisualTreeHelper.GetDescendantBounds(this.ListBox);

                    // Distances from the list's top and bottom edges; they go negative when the
                    // cursor is outside the list vertically.
                    double topHalf = ptCursor.Y;
                    double bottomHalf = bounds.Height - ptCursor.Y;

                    ListBoxItem item;
                    // Uses the hovered container, or the first item within 2 px of the top, or
                    // else the last item; any of these may be null if not realized.
                    var index = this.IndexUnderDragCursor;
                    if (index < this._listBox.Items.Count && index > -1)
                        item = GetListBoxItem(index);
                    else if (topHalf <= 2.0)
                        item = GetListBoxItem(0);
                    else
                        item = GetListBoxItem(this._listBox.Items.Count - 1);
                    double height = 0.0;

                    if (item != null)
                    {
                        Rect itemBounds = VisualTreeHelper.GetDescendantBounds(item);
                        height = itemBounds.Height;

                        if (_dragAdonerLine != null)
                        {
                            // The line is hidden while the cursor is above or below the list.
                            if (topHalf < 0.0 || bottomHalf < 0.0)
                            {
                                this._dragAdonerLine.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                Point startPoint = itemBounds.Location;
                                // This converts the item's origin between list and item
                                // coordinates; for an item whose top is at y 60, listBoundOrigin.Y
                                // is -60, so startPoint.Y - listBoundOrigin.Y gives 60.
                                Point listBoundOrigin = this._listBox.TranslatePoint(startPoint, item);
                                Point ptInItem = MouseUtilities.GetMousePosition(item);
                                if (this._dragAdonerLine.Visibility != Visibility.Visible)
                                {
                                    this._dragAdonerLine.Visibility = Visibility.Visible;
                                }

                                // Off every item, the line goes above the first item (setting
                                // IsDragToFirst) or below the chosen last item.
                                if (index == -1 || this.IndexUnderDragCursor == -1)
                                {
                                    if (topHalf <= 2.0)
                                    {
                                        this._dragAdonerLine.SetOffsets(startPoint.X, startPoint.Y - listBoundOrigin.Y);
                                        IsDragToFirst = true;
                                    }
                                    else
                                        this._dragAdonerLine.SetOffsets(startPoint.X, startPoint.Y - listBoundOrigin.Y + height);
                                }
                                else
                                {
                                    // The lower half of the hovered item puts the line below it
                                    // and sets IsDragToNext; the upper half puts it above.
                                    if (ptInItem.Y > height / 2)
                                    {
                                        IsDragToNext = true;
                                        this._dragAdonerLine.SetOffsets(startPoint.X, startPoint.Y - listBoundOrigin.Y + height);
                                    }
                                    else
                                        this._dragAdonerLine.SetOffsets(startPoint.X, startPoint.Y - listBoundOrigin.Y);
                                }
                            }
                        }
                    }

                    // This overrides UpdateDragAdornerLocation's vertical rule and centres the
                    // ghost on the cursor using the item height.
                    if (this._dragAdorner != null)
                    {
                        // try to match the cursor position during the drag operation
                        double left = ptCursor.X - this._mouseDownPosition.X;

                        //Get the distance from the mouse location to the middle of the dragAdorner

                        this._dragAdorner.SetOffsets(left, ptCursor.Y - height / 2);
                    }

                    // Auto-scroll zones: 25–50 px from an edge scrolls one item and pauses 200 ms,
                    // and under 25 px pauses 100 ms; exactly 25 or 50 matches no zone. The pause
                    // runs inside the dispatched action.
                    if (bottomHalf < 50.0 && bottomHalf > 25.0)
                    {
                        // Scrolling down needs a hovered item that is not the last one.
                        if (this.IndexUnderDragCursor < this._listBox.Items.Count-1 && this.IndexUnderDragCursor > -1)
                        {
                            this._listBox.ScrollIntoView(this._listBox.Items[this.IndexUnderDragCursor + 1]);
                            if (this._dragAdorner != null)
                                this._dragAdorner.SetOffsets(ptCursor.X - this._mouseDownPosition.X, ptCursor.Y - height / 2);
                            Thread.Sleep(200);
                        }
                    }
                    else if (bottomHalf < 25.0 && bottomHalf > 0.0)
                    {
                        if (this.IndexUnderDragCursor < this._listBox.Items.Count - 1 && this.IndexUnderDragCursor > -1)
                        {
                            this._listBox.ScrollIntoView(this._listBox.Items[this.IndexUnderDragCursor + 1]);
                            if (this._dragAdorner != null)
                                this._dragAdorner.SetOffsets(ptCursor.X - this._mouseDownPosition.X, ptCursor.Y - height / 2);
                            Thread.Sleep(100);
                        }
                    }
                    else if (topHalf < 50.0 && topHalf > 25.0)
                    {
                        // Scrolling up needs a hovered item past the first one.
                        if (this.IndexUnderDragCursor > 0)
                        {
                            this._listBox.ScrollIntoView(this._listBox.Items[this.IndexUnderDragCursor - 1]);

                            Thread.Sleep(200);
                        }
                    }
                    else if (topHalf < 25.0 && topHalf > 0.0 && this.IndexUnderDragCursor > 0)
                    {
                        this._listBox.ScrollIntoView(this._listBox.Items[this.IndexUnderDragCursor - 1]);

                        Thread.Sleep(100);
                    }
                });
                this._listBox.Dispatcher.Invoke(DispatcherPriority.Render, act);
            }
        }
        /// <summary>
        /// Written by ListBoxScroll on every pass and read by ListBoxDrop.
        /// </summary>
        private bool IsDragToNext;
        private bool IsDragToFirst;
        /// <summary>
        /// Scans items in order and returns the first realized container that contains the cursor;
        /// each call is linear in Items.Count, and some passes call it several times.
        /// </summary>
        private int IndexUnderDragCursor
        {
            get
            {
                int index = -1;
                for (int i = 0; i < this._listBox.Items.Count; ++i)
                {
                    ListBoxItem item = this.GetListBoxItem(i);
                    if (this.IsMouseOver(item))
                    {
                        index = i;
                        break;
                    }
                }
                return index;
            }
        }

        /// <summary>
        /// Returns null until the generator has finished, and for items whose containers are not
        /// realized.
        /// </summary>
        private ListBoxItem GetListBoxItem(int index)
        {
            if (this._listBox.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                return null;

            return this._listBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
        }

        private ListBoxItem GetListBoxItem(TItemType dataItem)
        {
            if (this._listBox.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                return null;
            return this._listBox.ItemContainerGenerator.ContainerFromItem(dataItem) as ListBoxItem;
        }
    }

    /// <summary>
    /// Carries a drop's collection, item and computed indices to ProcessDrop handlers; only Effects
    /// is writable.
    /// </summary>
    public class ProcessDropEventArgs<ItemType> : EventArgs where ItemType : class
    {
        private ObservableCollection<ItemType> itemsSource;
        private ItemType dataItem;
        private int oldIndex;
        private int newIndex;
        private DragDropEffects allowedEffects;
        /// <summary>
        /// Starts as DragDropEffects.None, the enum's zero value, until a handler sets it.
        /// </summary>
        private DragDropEffects effects;

        /// <summary>
        /// Internal, so only the manager's drop handler creates these.
        /// </summary>
        internal ProcessDropEventArgs(ObservableCollection<ItemType> itemsSource, ItemType dataItem, int oldIndex, int newIndex, DragDropEffects allowedEffects)
        {
            this.itemsSource = itemsSource;
            this.dataItem = dataItem;
            this.oldIndex = oldIndex;
            this.newIndex = newIndex;
            this.allowedEffects = allowedEffects;
        }

        public ObservableCollection<ItemType> ItemsSource
        {
            get
            {
                return itemsSource;
            }
        }

        public ItemType DataItem
        {
            get
            {
                return dataItem;
            }
        }

        public int OldIndex
        {
            get
            {
                return oldIndex;
            }
        }

        public int NewIndex
        {
            get
            {
                return newIndex;
            }
        }

        public DragDropEffects AllowedEffects
        {
            get
            {
                return allowedEffects;
            }
        }

        /// <summary>
        /// Copied to the drop's DragEventArgs.Effects after handlers return.
        /// </summary>
        public DragDropEffects Effects
        {
            get
            {
                return effects;
            }

            set
            {
                effects = value;
            }
        }
    }
}
