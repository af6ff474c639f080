using System;

namespace BeastBreaker.Data
{
    // What an open tooltip shows.
    [Serializable]
    public class TooltipDetail
    {
        public string title;
        public string description;
    }
}
