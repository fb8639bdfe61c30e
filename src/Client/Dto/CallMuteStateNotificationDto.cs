/*
 * Notification tagged "CallMuteState" with no fields beyond its base DTO.
 */
using Utilities;

namespace Device.UcOne.Client.Dto {
    [NotificationName("CallMuteState")]
    class CallMuteStateNotificationDto : NotificationDto {

    }
}
