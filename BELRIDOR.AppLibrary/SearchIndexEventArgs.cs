/*
 * Event data for a change to a search index: the change type, the affected URLs, and the URLs as
 * they were before.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    using System;

    public class SearchIndexEventArgs : EventArgs
    {
        public IUrlList OldUrls;
        public SearchIndexChangeType ChangeType;
        public IUrlList Urls;

        public SearchIndexEventArgs(SearchIndexChangeType change, IUrlList list)
        {
            this.ChangeType = change;
            this.Urls = list;
            // The single-list and single-URL forms put the same list object in both fields, so old
            // and new are identical.
            this.OldUrls = this.Urls;
        }

        public SearchIndexEventArgs(SearchIndexChangeType change, IUrl url)
        {
            this.ChangeType = change;
            this.Urls = url.ToUrlList();
            this.OldUrls = this.Urls;
        }

        public SearchIndexEventArgs(SearchIndexChangeType change, IUrl old, IUrl url)
        {
            this.ChangeType = change;
            // Only the three-argument form records a distinct earlier URL.
            this.OldUrls = old.ToUrlList();
            this.Urls = url.ToUrlList();
        }
    }
}
