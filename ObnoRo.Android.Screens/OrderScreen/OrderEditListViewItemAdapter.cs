/*
 * Binds order rows to list items, each with a quantity box, unit price and line total, and keeps
 * the caller's list of ordered items in step with what the user types. GetView reuses row views
 * through MyViewHolder, rebinds their values, and swaps in a fresh AfterTextChanged handler. That
 * handler updates quantityTexts, replaces or removes the matching DocumentItem, and recomputes the
 * totals in the item-count and total-price views the caller passed. The first edit enables the
 * save menu item and adds a star to the toolbar title. Static fields hold the focus state and the
 * EditText bound at each position, and every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using ObnoRo.Common.Documents;
using ObnoRo.Common;
using Android;
using ObnoRo.Android.Screens.DocumentScreen;
using Android.Graphics;
using Android.Net;
using Android.Content.PM;
using Android.Provider;
using Android.App.Job;
using Android.Graphics.Drawables;
using Android.Support.V4.View;
using Android.InputMethodServices;
using Android.Views.InputMethods;
using ObnoRo.Android.Screens.Helper;

namespace ObnoRo.Android.Screens.OrderScreen
{
    /// <summary>
    /// List adapter for order rows. quantityTexts holds the quantity text for each row and is indexed
    /// by position, so it must be at least as long as mItems. NewOrderItems holds only the changed
    /// or ordered lines and drives the item count and order total.
    /// </summary>
    public class OrderEditListViewItemAdapter : BaseAdapter<DocumentRow>, View.IOnTouchListener
    {
        /// <summary>
        /// Set true by the first recycled view that requests focus, so that request happens once
        /// per adapter.
        /// </summary>
        public bool focusVeryFirstElement;
        public List<DocumentRow> mItems;
        private Context mContext;
        private string[] quantityTexts;
        private List<DocumentItem> NewOrderItems;
        private TextView txtTotalItemCount;
        private TextView txtTotalPrice;
        /// <summary>
        /// Set on the first valid quantity edit and never cleared here, so the save button is
        /// enabled only once.
        /// </summary>
        public bool changeMade;
        private string title;
        private global::Android.Support.V7.Widget.Toolbar mToolbar;
        private IMenuItem menuSaveButton;
        private EditText txtDeliveryDate;
        /// <summary>
        /// Static flag reset by each constructor; the first GetView call after it requests focus
        /// for its quantity box.
        /// </summary>
        public static bool isFocused;
        public static bool isScrollonFocusFirst;
        /// <summary>
        /// Each slot pairs with editTextHolderPosition at the same index, giving the EditText that
        /// was bound when that position was first shown; recycling means one EditText can appear
        /// under several positions.
        /// </summary>
        public static EditText[] editTextHolder;
        public static int[] editTextHolderPosition;
        public static int editTextCounter;
        public List<int> editTextHolderPositionList;
        /// <summary>
        /// Initializes a new instance of the <see cref="OrderEditListViewItemAdapter"/> class.
        /// </summary>
        /// <param name="context">The context.</param> 
        /// <param name="items">The items.</param>
        public OrderEditListViewItemAdapter(Context context,
                                            List<DocumentRow> items,
                                            string[] initialQuantityTexts,
                                            List<DocumentItem> orderItems,
                                            ref TextView txtTotalItemCount,
                                            ref TextView txtTotalPrice,
                                            ref global::Android.Support.V7.Widget.Toolbar mToolbar,
                                            ref IMenuItem menuSaveButton,
                                            ref EditText txtDeliveryDate)
        {
            mItems = items;
            mContext = context;
            quantityTexts = initialQuantityTexts;
            NewOrderItems = orderItems;
            this.txtTotalItemCount = txtTotalItemCount;
            this.txtTotalPrice = txtTotalPrice;
            if (NewOrderItems != null)
            {
                // The total views were assigned just above, and mItems must already be set because
                // the totals look up prices in it.
                calculateTotalPriceAndTotalCount();
            }
            this.mToolbar = mToolbar;
            // The title is captured once, so the star added after an edit is appended to this
            // original text.
            title = mToolbar.Title;
            this.menuSaveButton = menuSaveButton;
            this.txtDeliveryDate = txtDeliveryDate;
            isFocused = false;
            isScrollonFocusFirst = false;
            if ((items != null) && (items.Count > 0))
            {
                // Fixed size with 20 spare slots. editTextCounter grows with every newly seen
                // position only, so it never passes the item count.
                editTextHolder = new EditText[items.Count + 20];
                editTextHolderPosition = new int[items.Count + 20];
            }
            else
            {
                // With a null or empty list there are 30 slots.
                editTextHolder = new EditText[30];
                editTextHolderPosition = new int[30];
            }
            editTextCounter = 0;
            editTextHolderPositionList = new List<int>();
      
        }
        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <returns>The count.</returns>
        public override int Count
        {
            get { return mItems.Count; }
        }

        /// <summary>
        /// Gets the item identifier.
        /// </summary>
        /// <returns>The item identifier.</returns>
        /// <param name="position">Position.</param>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Gets the row at the given position.
        /// </summary>
        /// <returns>The row.</returns>
        /// <param name="position">Position.</param>
        public override DocumentRow this[int position]
        {
            get { return mItems[position]; }
        }
        /// <summary>
        /// Touching a quantity box makes it focusable; touching the row itself turns the box's
        /// focus off. Returning false lets the touch continue to the normal handling.
        /// </summary>
        public bool OnTouch(View view, MotionEvent motionEvent)
        {
            if (view is EditText)
            {
                EditText edtxt = (EditText)view;
                edtxt.Focusable = true;
                edtxt.FocusableInTouchMode = true;
            }
            else {
                // Only the row views and their quantity boxes get this listener, and the row's Tag
                // always holds its MyViewHolder.
                MyViewHolder holder = view.Tag as MyViewHolder;
                holder.edtxtQty.Focusable = false;
                holder.edtxtQty.Focusable = false;
            }
            return false;
        }
        /// <summary>
        /// The item count is the number of NewOrderItems entries, which includes entries kept at
        /// quantity 0. The total sums each entry's quantity times the price of the first row with
        /// the same ItemId. Example: entries at 3 units of 2.50 and 0 units of 1.00 show a count of
        /// 2 and a total of "$7.50". Every entry's ItemId must be present in mItems, otherwise
        /// indexing the empty match array throws.
        /// </summary>
        public void calculateTotalPriceAndTotalCount()
        {
            if (NewOrderItems != null)
            {
                txtTotalItemCount.Text = NewOrderItems.Count.ToString();
                
                
                    decimal totalOrderValue = 0.0m;
                    foreach (var orderItem in NewOrderItems)
                    {
                        var matchingRows =
                          mItems.Where(docRow => docRow.ItemId == orderItem.ItemId);
                        totalOrderValue = totalOrderValue + matchingRows.ToArray()[0].Price * Convert.ToDecimal(orderItem.Quantity);
                    }
                    txtTotalPrice.Text = "$" + String.Format("{0:0.00}", Math.Round(totalOrderValue, 2));
                
            }
        }
        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag. pos is rewritten on every
        /// bind, and qtyChanged keeps the current handler so it can be unsubscribed.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public EditText edtxtQty { get; set; }
            public TextView txtItemName { get; set; }
            public TextView txtItemPrice { get; set; }
            public TextView txtItemTotalPrice { get; set; }

            public int pos;
            public EventHandler<global::Android.Text.AfterTextChangedEventArgs> qtyChanged;
        }
        /// <summary>
        /// Rows are recycled: the holder is stored in view.Tag, and all displayed values are
        /// rebound from quantityTexts and mItems on every call.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
           
            View view = convertView; // re-use an existing view, if one is available 
                                     // otherwise create a new one
            DocumentRow docRow = null;
            if (view == null)
            {
                // Inflated without a parent; the holder built below caches the child views so
                // later binds skip FindViewById.
                view = LayoutInflater.From(mContext).Inflate(Resource.Layout.OrderEditListViewItem, null, false);
                var holder = new MyViewHolder();
                holder.txtItemName = view.FindViewById<TextView>(Resource.Id.txtItemName);
                holder.edtxtQty = view.FindViewById<EditText>(Resource.Id.edtxtQty);
                holder.edtxtQty.SetOnTouchListener(this);
                view.SetOnTouchListener(this);
                holder.txtItemPrice = view.FindViewById<TextView>(Resource.Id.txtItemPrice);
                holder.txtItemTotalPrice = view.FindViewById<TextView>(Resource.Id.txtItemTotalPrice);
                view.Tag = holder;

                if (!editTextHolderPositionList.Contains(position))
                {
                    editTextHolder[editTextCounter] = holder.edtxtQty;
                    editTextHolderPosition[editTextCounter] = position;
                    editTextCounter++;
                    editTextHolderPositionList.Add(position);
                }
           
            }
            else
            {
                MyViewHolder   holder = view.Tag as MyViewHolder;
                
                
                // Only a recycled view reaches this, so the first recycled row requests focus
                // once.
                if (!focusVeryFirstElement)
                {
                    holder.edtxtQty.RequestFocus();
                    focusVeryFirstElement = true;
                }
                // The position list is checked and filled for inflated and recycled views alike,
                // so each position is recorded once.
                if (!editTextHolderPositionList.Contains(position))
                {
                    editTextHolder[editTextCounter] = holder.edtxtQty;
                    editTextHolderPosition[editTextCounter] = position;
                    editTextCounter++;
                    editTextHolderPositionList.Add(position);
                }
            }

            MyViewHolder viewholder = view.Tag as MyViewHolder;
            // After the constructor resets isFocused, only the first row bound requests focus.
            if (!isFocused)
            { 
                viewholder.edtxtQty.RequestFocus();
                isFocused = true;
            }
            // pos is updated before Text is set below, so the still-attached old handler compares
            // against the new position's text and does nothing on the rebind.
            viewholder.pos = position;
            docRow = mItems[position];

            // Example: a 40-character name with "(EA) " in front is 45 characters, so it is cut to
            // the first 27 plus "...", which makes exactly 30.
            string itemVal = "(" + docRow.Uom + ") " + docRow.ItemName;
            if (itemVal.Length > 30)
            {
                itemVal = itemVal.Substring(0, 27) + "...";
            }
            viewholder.txtItemName.Text = itemVal;

            viewholder.edtxtQty.Text = quantityTexts[position];
            viewholder.edtxtQty.SetSelection(viewholder.edtxtQty.Text.Length, viewholder.edtxtQty.Text.Length);
            viewholder.txtItemPrice.Text = "$" + String.Format("{0:0.00}", Math.Round(docRow.Price, 2)) +"/ "+ docRow.Uom;
            if (NewOrderItems != null)
            {
                if (quantityTexts[viewholder.pos] != "")
                {
                    // Displayed line total for the stored text; a null entry counts as 0.
                    var unitPrice = mItems[viewholder.pos].Price;
                    decimal enteredQuantity;
                    if (quantityTexts[viewholder.pos] != null)
                    {
                        // Text that is not numeric (such as a lone ".") counts as 0.
                        decimal.TryParse(quantityTexts[viewholder.pos], out enteredQuantity);
                    }
                    else {
                        enteredQuantity = 0.00m;
                    }
                    // Example: price 2.50 and quantity "4" give "$10.00". Strings of 9 or more
                    // characters are cut: "$12345.00" becomes "$12345...".
                    string lineTotalString = "$" + String.Format("{0:0.00}", Math.Round(unitPrice * enteredQuantity, 2));
                    if (lineTotalString.Length >= 9)
                    {
                        lineTotalString = lineTotalString.Substring(0, 6) + "...";
                    }
                    viewholder.txtItemTotalPrice.Text = lineTotalString;
                }
                else
                {
                    viewholder.txtItemTotalPrice.Text = "$0.00";
                }

            }
            // The handler of the previous bind is removed before the new one is added, so a
            // recycled EditText runs one handler. It reads viewholder.pos at the moment it runs,
            // which is the current position.
            viewholder.edtxtQty.AfterTextChanged -= viewholder.qtyChanged;
            // A positive or negative non-zero number replaces this item's entry in NewOrderItems.
            // Empty text or zero removes the entry, or keeps it at quantity 0 when it has a
            // DocumentRowId. Other non-numeric text such as "." changes no entry. Every branch
            // recomputes the totals afterwards.
            viewholder.qtyChanged = (sender, args) =>
            {

                // Rebinding sets Text equal to quantityTexts, so this comparison skips the rebind and
                // reacts only to edits made by the user.
                if (viewholder.edtxtQty.Text != quantityTexts[viewholder.pos])
                {
                    // The raw text is stored even when it is not a number, so the next rebind
                    // shows exactly what was typed.
                    quantityTexts[viewholder.pos] = args.Editable.ToString();

                    // A value that parses as 0, such as "0.0", takes the else branch and is
                    // treated like empty text.
                    if (viewholder.edtxtQty.Text != null && viewholder.edtxtQty.Text != ""
                        && double.TryParse(viewholder.edtxtQty.Text, out double quantity) && double.Parse(viewholder.edtxtQty.Text) != 0)
                    {
                        var unitPrice = mItems[viewholder.pos].Price;
                        decimal enteredQuantity;
                        if (viewholder.edtxtQty.Text != null && viewholder.edtxtQty.Text != "")
                        {
                            enteredQuantity = Convert.ToDecimal(viewholder.edtxtQty.Text);
                        }
                        else
                        {
                            enteredQuantity = 0.00m;
                        }
                        string lineTotalString = "$" + String.Format("{0:0.00}", Math.Round(unitPrice * enteredQuantity, 2));
                        if (lineTotalString.Length >= 9)
                        {
                            lineTotalString = lineTotalString.Substring(0, 6) + "...";
                        }
                        viewholder.txtItemTotalPrice.Text = lineTotalString;
                        // The same text passed the double check above, so float.Parse here reads
                        // the same number at float precision.
                        var selectedQuantity = float.Parse(viewholder.edtxtQty.Text);
                        var newLineItemOrderDetail = new DocumentItem
                        {

                            ItemId = mItems[viewholder.pos].ItemId,
                            Quantity = selectedQuantity,
                            Comment = mItems[viewholder.pos].Comment
                        };
                        if (NewOrderItems != null && NewOrderItems.Count > 0)
                        {
                            IEnumerable<DocumentItem> matchingItems = NewOrderItems.Where(
                             delegate (DocumentItem documentItem)
                             {
                                 return documentItem.ItemId == mItems[viewholder.pos].ItemId;
                             });
                            if (matchingItems != null && matchingItems.Count() > 0)
                            {
                                // Only the first match is used. Its DocumentRowId and any non-null
                                // comment carry over to the new entry, and the replacement is
                                // added at the end of the list.
                                var itemSelected = matchingItems.ElementAt(0);
                                if (itemSelected.DocumentRowId != null)
                                {
                                    newLineItemOrderDetail.DocumentRowId = itemSelected.DocumentRowId;
                                }
                                if (itemSelected.Comment != null)
                                {
                                    newLineItemOrderDetail.Comment = itemSelected.Comment;
                                }
                                NewOrderItems.Remove(itemSelected);
                            }
                        }
                        // With NewOrderItems null (the constructor allows it) no line is kept.
                        if (NewOrderItems != null)
                        {
                            NewOrderItems.Add(newLineItemOrderDetail);
                        }
                        if (!changeMade)
                        {
                            changeMade = true;
                            menuSaveButton.SetEnabled(true);
                        }
                        // The title captured in the constructor is reused each time, so repeated
                        // edits leave a single star.
                        if (title.Contains("*") == false)
                        {
                            mToolbar.Title = title + "*";
                        }
                        if (NewOrderItems != null)
                        {
                            calculateTotalPriceAndTotalCount();
                        }
                    }
                    else
                    {
                        viewholder.txtItemTotalPrice.Text = "$0.00";

                        // Reached for empty text, zero, or text that is not a number; only the
                        // first two change NewOrderItems.
                        if (viewholder.edtxtQty.Text == "" || (double.TryParse(viewholder.edtxtQty.Text, out quantity) && double.Parse(viewholder.edtxtQty.Text) == 0))
                        {
                            if (NewOrderItems != null && NewOrderItems.Count > 0)
                            {
                                IEnumerable<DocumentItem> matchingItems = NewOrderItems.Where(
                                 delegate (DocumentItem documentItem)
                                 {
                                     return documentItem.ItemId == mItems[viewholder.pos].ItemId;
                                 });
                                if (matchingItems != null && matchingItems.Count() > 0)
                                {
                                    var itemSelected = matchingItems.ElementAt(0);
                                    if (itemSelected.DocumentRowId != null)
                                    {
                                        // An entry with a DocumentRowId stays in the list at
                                        // quantity 0, so it still counts in the item count, while
                                        // an entry without one is removed.
                                        itemSelected.Quantity = 0;
                                    }
                                    else
                                    {
                                        NewOrderItems.Remove(itemSelected);
                                    }
                                }
                            }
                        }
                        if (NewOrderItems != null)
                        {

                            calculateTotalPriceAndTotalCount();
                        }


                    }
                }
            };
            viewholder.edtxtQty.AfterTextChanged += viewholder.qtyChanged;
            return view;
        }    
    }
}
