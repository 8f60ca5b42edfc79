using System;

namespace WebSocketServer
{
    /// <summary>
    /// 作用：标记控制器中处理请求错误的方法，该方法以错误信息为参数
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MExceptionAttribute : Attribute
    {
    }
}
