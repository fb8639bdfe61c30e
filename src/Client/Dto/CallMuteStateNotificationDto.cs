namespace Device.UcOne.Client.Dto {
    /// <summary>
    /// Internal type with no extra fields; it only marks which notification arrived.
    /// </summary>
    [NotificationClass("CallMuteState")]
    class CallMuteStateNotificationDto : NotificationDto {

    }
}
