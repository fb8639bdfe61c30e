/*
 * Signed-out event with no parameters beyond its event name.
 */
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("SignedOut")]
public class SignedOutNotificationDto : NotificationDto
{
}
