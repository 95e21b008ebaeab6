/*
 * A WebClient that sets a 15-second Timeout on each WebRequest it creates, by changing the request
 * returned by the base class.
 */
using System;
using System.Net;


namespace ObnoRo.Android.Screens.Helper
{
    public class MyWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest wr = base.GetWebRequest(uri);
            wr.Timeout = 15000; // timeout in milliseconds (15000 ms = 15 sec)
            return wr;
        }
    }
}
