/*
 * A static event hub: OnEvent passes the text to each Raised subscriber and does nothing when
 * there are none.
 */
using System;

namespace IDCardReaderProxy
{
    /// <summary>
    /// 作用：把各动作的执行情况通知给订阅者
    /// </summary>
    public static class TestEvent
    {
        public static event Action<string> Raised;

        public static void OnEvent(string text)
        {
            Raised?.Invoke(text);
        }
    }
}
