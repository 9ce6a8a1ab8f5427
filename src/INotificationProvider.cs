/*
 * Builds a list of NotificationController notifications when asked.
 */
using System.Collections.Generic;

public interface INotificationProvider
{
    List<NotificationController.Notification> CreateNotifications();
}
