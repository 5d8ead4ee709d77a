/*
 * Event carrying a category string and an action string, both fixed at construction and read-only
 * afterward.
 */
using System;

namespace Analytics.Events.ProductUpdater
{
    public class CustomProductUpdaterEvent : IEvent
    {
        public CustomProductUpdaterEvent(string category, string action)
        {
            Category = category;
            Action = action;
        }

        public string Category { get; }

        public string Action { get; }
    }
}
