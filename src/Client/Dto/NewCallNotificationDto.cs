/*
 * New-call event, whose parameters use the shared call parameter shape.
 */
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("NewCall")]
public class NewCallNotificationDto : NotificationWithParametersDto<CallParametersDto> { }
