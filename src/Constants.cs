namespace Device.UcOne
{
    internal static class Constants
    {
        internal static class ApiKeys
        {
            /// <summary>
            /// Key of the event name in a notification, as NotificationDto maps it.
            /// </summary>
            public const string EventName = "event";
        }
    }
}
