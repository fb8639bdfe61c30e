/*
 * Heartbeat event, mapped by the lowercase name "heartbeat", with no payload.
 */
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("heartbeat")]
public class HeartbeatNotificationDto: NotificationDto { }
