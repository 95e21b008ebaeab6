/*
 * Binds a list of accounts to rows that show each account name. It also puts an "Active" or
 * "Inactive" section header above the first row of each kind. The header state lives in the
 * adapter instance across GetView calls, which is why each new result set is given a fresh adapter
 * rather than reusing this one.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Util;
using ObnoRo.Common.Accounts;
namespace ObnoRo.Android.Screens.AccountSearchScreen
{
    public class AccountSearchListItemAdapter : BaseAdapter<Account>
    {
        public List<Account> mAccounts;
        Context mContext;
        /// <summary>
        /// Each flag is set once a header of that kind has been drawn. Together with the positions
        /// below, the flags keep the header on the same row when that row is redrawn.
        /// </summary>
        bool activeHeaderShown, inactiveHeaderShown;
        int activePosition = -1, inactivePosition = -1;

        public AccountSearchListItemAdapter(Context context, List<Account> accounts) : base()
        {
            mAccounts = accounts;
            mContext = context;
        }
        public override int Count
        {
            get { return mAccounts.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Account this[int position]
        {
            get { return mAccounts[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.AccountSearchListItemView, null, false);
            }

            TextView header = row.FindViewById<TextView>(Resource.Id.text1);
            // The header is hidden first because a recycled convertView may still show a header
            // from the row it drew before.
            header.Visibility = ViewStates.Gone;

            // A header shows on the first active row that is drawn, and after that only on that
            // recorded position. If rows are ordered active first, position 0 gets it.
            if ((mAccounts[position].IsActive && !activeHeaderShown) ||
                (mAccounts[position].IsActive && position == activePosition))
            {
                header.Visibility = ViewStates.Visible;
                header.Text = "Active";
                activeHeaderShown = true;
                activePosition = position;
            }
            else if ((!mAccounts[position].IsActive && !inactiveHeaderShown) ||
                !mAccounts[position].IsActive && position == inactivePosition)
            {
                header.Visibility = ViewStates.Visible;
                header.Text = "Inactive";
                inactiveHeaderShown = true;
                inactivePosition = position;
            }

            TextView accountListItemName = row.FindViewById<TextView>(Resource.Id.accountListItemTitle);
            var account = mAccounts[position];
            accountListItemName.Text = account.Name;

            return row;


        }

    }
}
