/*
 * Parser driven by Open, Cancel and Close, exposing status, errors, the current site and the
 * resulting AbstractInfo.
 */
using System;

namespace AlvaLin
{
    public interface IParser
    {
        void Open();
        void Cancel();
        void Close();
        uint Error { get; }
        String ErrorMessage { get; }
        bool isCompleted { get; }
        SiteID CurrentSite { get; }
        AbstractInfo MediaInfo { get; }
    }
}
