/*
 * Binds a list of template rows to recyclable row views, each showing a "(UOM) name" label, a unit
 * price, a quantity box and a line total, and turns typed quantities into order lines. The
 * constructor takes the quantity text array, the shared order-line list and the screen's toolbar,
 * total labels, save menu item and delivery-date box. After that, each row's AfterTextChanged
 * handler edits the order-line list and calls calculateTotalPriceAndTotalCount to refresh the
 * totals. The toolbar title gains a "*" and the save item is enabled only while the list has lines
 * and a delivery date is entered. Each quantity box is also recorded in public static arrays, next
 * to the position it was first shown for.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using ObnoRo.Common;
using ObnoRo.Common.Documents;
using ObnoRo.Common.Templates;
using Android.Text;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

namespace ObnoRo.Android.Screens.OrderScreen
{
    /// <summary>
    /// Adapter for the order-entry list: each row binds one TemplateRow, and typed quantities are
    /// kept per position in quantityTexts so they survive row recycling.
    /// </summary>
    public class OrderAddItemListViewItemAdapter : BaseAdapter<TemplateRow>, global::Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// The toolbar title as read at construction; it is restored when the order-line list
        /// becomes empty, and the starred title is built from it.
        /// </summary>
        string title;
        /// <summary>
        /// Set to true the first time GetView reuses a recycled view, so only that one reused
        /// view's quantity box asks for focus.
        /// </summary>
        public bool focusVeryFirstElement = false;
        public List<TemplateRow> mItems;
        private Context mContext;
        /// <summary>
        /// One entry per template row, indexed by list position; a freshly made array starts with
        /// every entry null.
        /// </summary>
        private string[] quantityTexts;
        private string touchItemName = "";
        /// <summary>
        /// Shared order-line list from the caller; handlers replace an item's existing line rather
        /// than adding a second one for the same ItemId.
        /// </summary>
        private List<DocumentItem> NewOrderItems;
        private global::Android.Support.V7.Widget.Toolbar mToolbar;
        TextView txtTotalItemCount;
        TextView txtTotalPrice;
        IMenuItem menuSaveButton;
        EditText txtDeliveryDate;
        /// <summary>
        /// Static, so the state is shared across adapters; the constructor resets it and the next
        /// GetView then requests focus for its quantity box.
        /// </summary>
        public static bool isFocused = false;
        public static bool isScrollonFocusFirst = false;

        /// <summary>
        /// editTextHolder and editTextHolderPosition are parallel arrays: slot i holds a quantity
        /// box and the position it was recorded for, and editTextCounter is the number of filled
        /// slots. Being static, they are replaced whenever a new adapter is built.
        /// </summary>
        public static EditText[] editTextHolder;
        public static int[] editTextHolderPosition;
        public static int editTextCounter;
        /// <summary>
        /// The positions already recorded in the holder arrays, checked before each new slot is
        /// filled.
        /// </summary>
        public List<int> editTextHolderPositionList;


        /// <summary>
        /// The ref parameters are only read; their references are copied into fields and never
        /// assigned back.
        /// </summary>
        public OrderAddItemListViewItemAdapter(Context context, List<TemplateRow> items, string[] initialQuantityTexts, List<DocumentItem> orderItems, ref TextView txtTotalItemCount, ref TextView txtTotalPrice, ref global::Android.Support.V7.Widget.Toolbar mToolbar, ref IMenuItem menuSaveButton, ref EditText txtDeliveryDate)
        {
            mItems = items;
            mContext = context;
            // A non-empty initialQuantityTexts array is stored as is, so the caller's array sees
            // every typed change. A null or empty one is replaced by a new array sized to mItems,
            // and the save item starts disabled.
            if (initialQuantityTexts != null && initialQuantityTexts.Count() > 0)
            {
                quantityTexts = initialQuantityTexts;
            }
            else
            {
                quantityTexts = new string[mItems.Count];
                menuSaveButton.SetEnabled(false);
            }
            NewOrderItems = orderItems;
            title = mToolbar.Title;
            this.mToolbar = mToolbar;
            this.txtTotalItemCount = txtTotalItemCount;
            this.menuSaveButton = menuSaveButton;
            this.txtTotalPrice = txtTotalPrice;
            this.txtDeliveryDate = txtDeliveryDate;
            isFocused = false;
            isScrollonFocusFirst = false;
            if (orderItems != null)
            {
                // Refreshes the total labels at once so they match any order lines passed in.
                calculateTotalPriceAndTotalCount();
            }
            if (items != null && items.Count > 0)
            {
                // The holder arrays get 20 spare slots over the item count, or 30 when there are
                // no items. GetView records each position once, so editTextCounter never passes
                // the item count.
                editTextHolder = new EditText[items.Count+20];
                editTextHolderPosition = new int[items.Count + 20];
            }
            else
            {
                editTextHolder = new EditText[30];
                editTextHolderPosition = new int[30];
            }

            editTextCounter = 0;

            editTextHolderPositionList = new List<int>();
        }
        public override int Count
        {
            get { return mItems.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override TemplateRow this[int position]
        {
            get { return mItems[position]; }
        }

        /// <summary>
        /// Returning false leaves the touch unconsumed, so the view's own handling still runs. A
        /// touch on the box makes it focusable; a touch elsewhere on the row turns off the box's
        /// Focusable through the holder stored in the row's Tag.
        /// </summary>
        public bool OnTouch(View view, MotionEvent motionEvent)
        {
            if (view is EditText)
            {

                EditText edittext = (EditText)view;
                edittext.Focusable = true;
                edittext.FocusableInTouchMode = true;
            }
            else
            {
                MyViewHolder holder = view.Tag as MyViewHolder;

                holder.edtxtQty.Focusable = false;
                holder.edtxtQty.Focusable = false;
            }

            return false;
        }


        /// <summary>
        /// Counts order lines with a positive quantity and adds up price times quantity, taking the
        /// price from the first template row with the same ItemId. Example: A at qty 2 priced 1.50
        /// and B at qty 0 give count 1 and "$3.00". Zero-quantity lines stay in the list but are
        /// not counted.
        /// </summary>
        public void calculateTotalPriceAndTotalCount()//updates total count and total price on UI
        {
            if (NewOrderItems != null)
            {
                int totalCount = 0;
                decimal totalPrice = 0;

                foreach (var orderItem in NewOrderItems)
                {
                    var matchingRows = mItems.Where(docRow => docRow.ItemId == orderItem.ItemId);

                    if (orderItem.Quantity > 0)
                    {
                        totalPrice += matchingRows.ToArray()[0].Price * Convert.ToDecimal(orderItem.Quantity);
                        totalCount++;
                    }
                }
                txtTotalItemCount.Text = totalCount.ToString();
                // Math.Round on a decimal rounds midpoints to even, so 2.345 shows as "$2.34" and
                // 2.355 as "$2.36".
                txtTotalPrice.Text = "$" + String.Format("{0:0.00}", Math.Round(totalPrice, 2));
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder;
            View view = convertView;
            TemplateRow templateRow = null;


            // A new row view is inflated only when no recycled view is given. Its quantity box is
            // recorded in the holder arrays along with the position it was first built for,
            // unless that position is recorded already.
            if (view == null)
            {
                view = LayoutInflater.From(mContext).Inflate(Resource.Layout.listorderAddItemRow, null, false);
                holder = new MyViewHolder();

                holder.txtItemName = view.FindViewById<TextView>(Resource.Id.txtItemName);

                holder.edtxtQty = view.FindViewById<EditText>(Resource.Id.ItemQty);
                
                if (!editTextHolderPositionList.Contains(position))
                {
                    editTextHolder[editTextCounter] = holder.edtxtQty;

                    editTextHolderPosition[editTextCounter] = position;

                    editTextCounter++;

                    editTextHolderPositionList.Add(position);
                }

                holder.edtxtQty.SetOnTouchListener(this);

                view.SetOnTouchListener(this);

                holder.txtItemPrice = view.FindViewById<TextView>(Resource.Id.txtItemPrice);
                holder.txtItemTotalPrice = view.FindViewById<TextView>(Resource.Id.txtItemTotalPrice);

                view.Tag = holder;
            }
            else
            {
                holder = view.Tag as MyViewHolder;

                // Only the first recycled view ever takes this branch's focus request, since the
                // flag is never cleared here.
                if (!focusVeryFirstElement)
                {
                    holder.edtxtQty.RequestFocus();
                    focusVeryFirstElement = true;
                }

                // A box is recorded once per position, so revisiting a position doesn't use
                // another array slot.
                if (!editTextHolderPositionList.Contains(position))
                {
                    editTextHolder[editTextCounter] = holder.edtxtQty;

                    editTextHolderPosition[editTextCounter] = position;

                    editTextCounter++;

                    editTextHolderPositionList.Add(position);
                }
            }



            if (!isFocused)
            {
                holder.edtxtQty.RequestFocus();
                isFocused = true;
            }


            // holder.pos is rebound on every GetView call. The handler attached to this holder
            // therefore reads and writes the row now shown, not the one it was created for.
            holder.pos = position;

            templateRow = mItems[position];
            var adjustedItemName = "(" + templateRow.Uom + ") " + templateRow.ItemName;
            // Caps the label at 30 characters: a 35-character label becomes its first 27
            // characters plus "...".
            if (adjustedItemName.Length > 30)
            {
                adjustedItemName = adjustedItemName.Substring(0, 27) + "...";
            }
            holder.txtItemName.Text = adjustedItemName;

            holder.edtxtQty.Text = quantityTexts[position];
            // Puts the cursor after the restored text.
            holder.edtxtQty.SetSelection(holder.edtxtQty.Text.Length, holder.edtxtQty.Text.Length);

            holder.txtItemPrice.Text = "$" + String.Format("{0:0.00}", Math.Round(templateRow.Price, 2)) + "/ " + templateRow.Uom;

            if (NewOrderItems != null)
            {
                // A null entry passes this test and, like text that isn't a number (such as a
                // lone "."), counts as 0, so such a row shows "$0.00".
                if (quantityTexts[holder.pos] != "")
                {
                    Decimal unitPrice = mItems[holder.pos].Price;
                    Decimal enteredQuantity;
                    Decimal.TryParse(quantityTexts[holder.pos], out enteredQuantity);
                    string lineTotalText = "$" + String.Format("{0:0.00}", Math.Round((unitPrice * enteredQuantity), 2));
                    // Caps the line total at 8 characters: "$1234.56" is kept, while "$12345.67"
                    // becomes "$12345...".
                    if (lineTotalText.Length >= 9)
                    {
                        lineTotalText = lineTotalText.Substring(0, 6) + "...";
                    }

                    holder.txtItemTotalPrice.Text = lineTotalText;
                }
                else
                {
                    holder.txtItemTotalPrice.Text = "$" + "0.00";
                }
            }

            // The handler of the previous bind is removed first, so a recycled box runs one.
            holder.edtxtQty.AfterTextChanged -= holder.qtyChanged;
            // The lambda captures this holder, so after recycling it acts on whatever position
            // holder.pos now holds.
            holder.qtyChanged = (object sender, global::Android.Text.AfterTextChangedEventArgs args) =>
            {
                double parsedValue;
                // Skips the change that comes from restoring quantityTexts into the box on rebind, so
                // only user typing updates the order.
                if (holder.edtxtQty.Text != quantityTexts[holder.pos])
                {
                    // Stores the raw text, including text that doesn't parse, so rebinding shows
                    // exactly what was typed.
                    quantityTexts[holder.pos] = args.Editable.ToString();

                    // Only text that parses to a nonzero number makes an order line; double.Parse,
                    // Convert.ToDecimal and float.Parse all read the same text in the current
                    // culture.
                    if (holder.edtxtQty.Text != null && holder.edtxtQty.Text != "" && (double.TryParse(holder.edtxtQty.Text, out parsedValue) && double.Parse(holder.edtxtQty.Text) != 0))
                    {
                        Decimal unitPrice = mItems[holder.pos].Price;
                        Decimal enteredQuantity = Convert.ToDecimal(holder.edtxtQty.Text);
                        string lineTotalText = "$" + String.Format("{0:0.00}", Math.Round((unitPrice * enteredQuantity), 2));
                        if (lineTotalText.Length >= 9)
                        {
                            lineTotalText = lineTotalText.Substring(0, 6) + "...";
                        }

                        holder.txtItemTotalPrice.Text = lineTotalText;

                        float storedQuantity = float.Parse(holder.edtxtQty.Text);
                        DocumentItem orderItem = new DocumentItem();
                        orderItem.ItemId = mItems[holder.pos].ItemId;
                        orderItem.Quantity = storedQuantity;
                        // An existing line for this item is removed and its Comment carried over
                        // to the new line, so each ItemId keeps one line.
                        if (NewOrderItems != null && NewOrderItems.Count > 0)
                        {
                            IEnumerable<DocumentItem> matchingItems = NewOrderItems.Where((DocumentItem documentItem) =>
                            {
                                return documentItem.ItemId == mItems[holder.pos].ItemId;
                            });

                            if (matchingItems != null && matchingItems.Count() > 0)
                            {
                                var oldOrderItem = matchingItems.ElementAt(0);
                                NewOrderItems.Remove(oldOrderItem);
                                if (oldOrderItem.Comment != null)
                                {
                                    orderItem.Comment = oldOrderItem.Comment;
                                }
                            }
                        }

                        // With NewOrderItems null (the constructor allows it) no line is kept.
                        if (NewOrderItems != null)
                        {
                            NewOrderItems.Add(orderItem);
                            calculateTotalPriceAndTotalCount();
                        }


                    }
                    else
                    {
                        // Empty or zero text leaves the item's existing line in the list with
                        // quantity 0, so the line stays but is not counted in the totals. Text
                        // that doesn't parse (such as ".") only resets the shown total.
                        holder.txtItemTotalPrice.Text = "$" + "0.00";
                        var id = mItems[holder.pos].ItemId;
                        if (holder.edtxtQty.Text == "" || (double.TryParse(holder.edtxtQty.Text, out parsedValue) && double.Parse(holder.edtxtQty.Text) == 0))
                        {
                            if (NewOrderItems != null && NewOrderItems.Count > 0)
                            {
                                IEnumerable<DocumentItem> matchingItems = NewOrderItems.Where((DocumentItem documentItem) =>
                                {
                                    return documentItem.ItemId == mItems[holder.pos].ItemId;
                                });

                                if (matchingItems != null && matchingItems.Count() > 0)
                                {
                                    var oldOrderItem = matchingItems.ElementAt(0);
                                    oldOrderItem.Quantity = 0f;
                                }
                            }
                        }

                        if (NewOrderItems != null)
                        {
                            calculateTotalPriceAndTotalCount();
                        }
                    }

                }
                // Runs on every text change, even a skipped rebind change. It uses the list's
                // size, so a list holding only zeroed lines still counts as non-empty here.
                if (NewOrderItems != null && NewOrderItems.Count == 0)
                {
                    mToolbar.Title = title;
                    txtTotalItemCount.Text = "0";
                    menuSaveButton.SetEnabled(false);
                }
                else if (NewOrderItems != null && NewOrderItems.Count == 1)
                {
                    // The check is made on the title captured at construction, so the star is
                    // added only when that captured title had none.
                    if (!title.Contains("*"))
                    {
                        mToolbar.Title = title + "*";
                    }

                    // Save is enabled only when a delivery date has been entered; with no date it
                    // is left unchanged.
                    if (txtDeliveryDate.Text != null && txtDeliveryDate.Text != "")
                    {
                        menuSaveButton.SetEnabled(true);
                    }
                    calculateTotalPriceAndTotalCount();
                }
                else
                {
                    // With two or more lines the save item is enabled if needed, again only when a
                    // delivery date is present.
                    if (NewOrderItems != null && NewOrderItems.Count > 0)
                    {
                        if (txtDeliveryDate.Text != null && txtDeliveryDate.Text != "")
                        {
                            if(menuSaveButton.IsEnabled == false)
                            menuSaveButton.SetEnabled(true);
                        }
                        calculateTotalPriceAndTotalCount();
                    }
                }

            };
            // The handler is attached after the text has been restored, so restoring it in this
            // bind does not trigger the handler.
            holder.edtxtQty.AfterTextChanged += holder.qtyChanged;

            return view;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag and read back when the row
        /// view is recycled.
        /// </summary>
        class MyViewHolder : Java.Lang.Object
        {
            public EditText edtxtQty { get; set; }
            public TextView txtItemName { get; set; }
            public TextView txtItemPrice { get; set; }
            public TextView txtItemTotalPrice { get; set; }
            /// <summary>
            /// The list position the row shows now; GetView resets it on each bind.
            /// </summary>
            public int pos;
            /// <summary>
            /// Kept so the next bind of this holder can detach the earlier handler.
            /// </summary>
            public EventHandler<global::Android.Text.AfterTextChangedEventArgs> qtyChanged;
        }

    }
}
