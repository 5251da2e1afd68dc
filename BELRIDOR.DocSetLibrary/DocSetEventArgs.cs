/*
 * Packs a document-set change kind with the new and previous URL lists so that event handlers can
 * compare them.
 */
using System;
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
    public class DocSetEventArgs : EventArgs
    {
        public IUrlList Urls;
        public IUrlList OldUrls;
        public DocSetChangeType ChangeType;

        public DocSetEventArgs(DocSetChangeType change, IUrlList list)
        {
            ChangeType = change;
            Urls = list;
            // If no separate previous value is given, OldUrls and Urls refer to the same list
            // object, so handlers that compare them find no difference.
            OldUrls = Urls;
        }

        public DocSetEventArgs(DocSetChangeType change, IUrl url)
        {
            ChangeType = change;
            this.Urls = url.ToUrlList();
            OldUrls = Urls;
        }

        public DocSetEventArgs(DocSetChangeType change, IUrl old, IUrl url)
        {
            ChangeType = change;
            OldUrls = old.ToUrlList();
            Urls = url.ToUrlList();
        }
    }
}
