/*
 * Binds each TemplateRow to a template_list_item row showing the unit and name, the price and the
 * quality; Count and the indexer read the list passed to the constructor.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using ObnoRo.Common.Templates;

namespace ObnoRo.Android.Screens.TemplateScreen
{
    /// <summary>
    /// Read-only adapter over the template rows it is given; the screen swaps adapters on reload.
    /// </summary>
    public class TemplateListItemAdapter : BaseAdapter<TemplateRow>
    {
        public List<TemplateRow> mRows;
        private Context mContext;

        public TemplateListItemAdapter(Context context, List<TemplateRow> rows)
        {
            mRows = rows;
            mContext = context;
        }

        public override int Count
        {
            get { return mRows.Count; }
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the id, so ids follow list order rather than the row itself.
            return position;
        }

        public override TemplateRow this[int position]
        {
            get { return mRows[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            // Recycled rows are reused, so every field is set on each call.
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.template_list_item, null, false);
            }

            TemplateRow templateRow = mRows[position];
            // Unit in brackets before the name: Uom "kg" and ItemName "Rice" give "(kg) Rice".
            row.FindViewById<TextView>(Resource.Id.templateItemName).Text = "(" + templateRow.Uom + ") " + templateRow.ItemName;
            // Rounds to two places, to even at a midpoint by default, then prints two decimals:
            // 3.456 gives "$3.46" and 5 gives "$5.00"; the decimal separator follows the current
            // culture.
            row.FindViewById<TextView>(Resource.Id.templateItemPrice).Text = "$" + string.Format("{0:0.00}", Math.Round(templateRow.Price, 2));
            row.FindViewById<TextView>(Resource.Id.templateItemQuality).Text = templateRow.Quality;
            return row;
        }
    }
}
