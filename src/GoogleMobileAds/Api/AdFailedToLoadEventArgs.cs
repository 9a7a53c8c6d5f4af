/*
 * Event arguments that carry a message describing a failed ad load.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public AdFailedToLoadEventArgs() { }
        public string Message {get; set;}
    }
}
