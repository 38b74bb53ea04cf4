/*
 * Name-keyed notice hub: each name holds one multicast delegate that registration extends, removal
 * shrinks, and Notify invokes with the caller's arguments.
 */
using System.Collections.Generic;

/// <summary>
/// 通知中心：按名字注册、移除、派发通知（名字见 NotifictionConstants）
/// </summary>
public class Notification : Singleton<Notification>
{
    public delegate void NoticeHandler(string name, params object[] args);

    private readonly Dictionary<string, NoticeHandler> notices = new Dictionary<string, NoticeHandler>();

    public void RegistNotice(string name, NoticeHandler handler)
    {
        notices.TryGetValue(name, out var handlers);
        // A missing name gives null, and null plus a handler is just that handler.
        notices[name] = handlers + handler;
    }

    public void RemoveNotice(string name, NoticeHandler handler)
    {
        if (notices.TryGetValue(name, out var handlers))
            notices[name] = handlers - handler;
    }

    public void Notify(string name, params object[] args)
    {
        // Removing the last handler leaves a null entry under the name, hence the ?. call.
        if (notices.TryGetValue(name, out var handlers))
            handlers?.Invoke(name, args);
    }
}
