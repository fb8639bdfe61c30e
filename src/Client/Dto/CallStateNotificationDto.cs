/*
 * Call-state change event, carrying the shared call parameter shape.
 */
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("CallState")]
public class CallStateNotificationDto : NotificationWithParametersDto<CallParametersDto> { }
