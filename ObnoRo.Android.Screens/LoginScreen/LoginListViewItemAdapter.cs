/*
 * Turns each saved login into a list row showing its name, a relative last-access date from
 * ToSmartDateString, and the server logo. Logos are downloaded synchronously inside GetView when
 * the caller reported a connection, with retries on WebException, and a built-in image is used
 * when there is no connection, no logo URL, or repeated failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ObnoRo.Android.Screens.Helper;
using ObnoRo.Common.Authentication;
using ObnoRo.Common.Extensions;

namespace ObnoRo.Android.Screens.LoginScreen
{
    public class LoginListViewItemAdapter : BaseAdapter<Login>
    {
        /// <summary>
        /// The same list object LoginListViewController indexes in its click handlers, so positions
        /// agree.
        /// </summary>
        public List<Login> mItems;
        private Context mContext;
        private bool isInternetConnected;

        public LoginListViewItemAdapter(Context context, List<Login> items, bool isInternetConnected)
        {
            this.mItems = items;
            this.mContext = context;
            this.isInternetConnected = isInternetConnected;
        }

        public override int Count
        {
            get { return (mItems.Count); }
        }

        public override long GetItemId(int position)
        {
            return (position);
        }

        public override Login this[int position]
        {
            get { return (mItems[position]); }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses a recycled row when one is given and inflates a new one only otherwise.
            View row = convertView;
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.loginlistrow, null, false);
            }

            TextView txtName = row.FindViewById<TextView>(Resource.Id.textview_lsrow_txtName);

            var login = mItems[position];

            // Names longer than 20 characters are cut to 20 plus "...": a 25-character name shows
            // its first 20 characters and the dots.
            if (login.Name.Length > 20)
            {
                txtName.Text = login.Name.Substring(0, 20) + "...";
            }
            else
            {
                txtName.Text = login.Name;
            }

            TextView txtDescription = row.FindViewById<TextView>(Resource.Id.textview_lsrow_txtDescription);

            txtDescription.Text = login.LastAccessTime.ToSmartDateString();

            ImageView imgLogo = row.FindViewById<ImageView>(Resource.Id.textview_lsrow_txtImage);

            if (isInternetConnected && login.ServerLogoUrl != null && login.ServerLogoUrl != "")
            {
                // Three attempts in all: the counter starts at 1 and goto repeats while it is
                // below 3, so after failures at 1 and 2 the third WebException falls back to the
                // default image.
                int reconnectAttempt = 1;
            retry:
                try
                {
                    setLoginImage(login.ServerLogoUrl, imgLogo);
                }
                catch (System.Net.WebException)
                {
                    if (reconnectAttempt < 3)
                    {
                        reconnectAttempt++;
                        goto retry;
                    }
                    else
                        imgLogo.SetImageResource(Resource.Drawable.imgsettings);
                }
            }
            else
                imgLogo.SetImageResource(Resource.Drawable.imgsettings);
            return row;
        }

        /// <summary>
        /// A WebException from the download propagates to GetView's retry loop.
        /// </summary>
        public void setLoginImage(String imageURL, ImageView imageview)
        {
            var bmpImage = Helper.Common.GetImageBitmapFromUrl(imageURL);
            imageview.SetImageBitmap(bmpImage);
        }
    }
}
