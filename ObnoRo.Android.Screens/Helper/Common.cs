/*
 * Static helpers shared by the Android screens: one downloads a URL and decodes the bytes into a
 * bitmap, another probes reachability with a blocking HTTP request, and the integer fields
 * identify which screen launched another.
 */
using Android.Graphics;
using System.Net;

namespace ObnoRo.Android.Screens.Helper
{
	public class Common
	{
        public Common()
        {
            
        }

        /// <summary>
        /// Returns null when the download yields no bytes; a WebException reaches the caller, where
        /// the login adapter and the menu screen retry it.
        /// </summary>
        public static Bitmap GetImageBitmapFromUrl(string url)
		{
            try
            {
                Bitmap imageBitmap = null;

                using (var webClient = new MyWebClient())
                {
                    var imageBytes = webClient.DownloadData(url);
                    if (imageBytes != null && imageBytes.Length > 0)
                    {
                        imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                    }
                }
                return imageBitmap;
            }
            catch (WebException ex)
            {
                throw ex;
            }
		}

        public static bool CheckInternetConnection()
        {

            // OBNORO_CHECK_URL overrides the probe address; any WebException, including the 5000
            // ms timeout, counts as no connection.
            string checkUrl = System.Environment.GetEnvironmentVariable("OBNORO_CHECK_URL") ?? "http://google.com";

            try
            {
                HttpWebRequest iNetRequest = (HttpWebRequest)WebRequest.Create(checkUrl);
                iNetRequest.Timeout = 5000;
                WebResponse iNetResponse = iNetRequest.GetResponse();
                iNetResponse.Close();
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Values for the "Parent" intent extra; TabbedMenuViewController passes
        /// parentDocumentFilterViewController (2) when it opens account search.
        /// </summary>
        public static int parentOrderCreateViewController = 1;
        public static int parentDocumentFilterViewController = 2;
        public static int parentTemplateListViewController = 3;
        public static int parentOrderEditViewController = 4;
	}
}
