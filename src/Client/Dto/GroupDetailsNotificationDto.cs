/*
 * Group-details event with no parameters; only its event name is read.
 */
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("GroupDetails")]
public class GroupDetailsNotificationDto : NotificationDto
{
}
