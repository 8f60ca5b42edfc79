/*
 * Turns a text message into a call to the public, parameterless method of the same name on the
 * concrete controller, and turns any failure into a JSON reply with resultFlag -1.
 */
using System;
using System.Linq;
using System.Reflection;

namespace WebSocketServer
{
    /// <summary>
    /// 作用：把一条文本消息分派给控制器中同名的无参动作方法
    /// </summary>
    public abstract class Controller
    {
        public string Dispatch(string message)
        {
            try
            {
                // DeclaredOnly keeps inherited members such as ToString and Dispatch from counting
                // as actions. Name matching is case-sensitive.
                MethodInfo action = GetType().GetMethod(message, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (action == null)
                    throw new MissingMethodException("未知的动作：" + message);

                return (string)action.Invoke(this, null);
            }
            catch (Exception e)
            {
                // Invoke wraps an exception thrown by an action, so the inner exception supplies
                // the message.
                Exception error = (e as TargetInvocationException)?.InnerException ?? e;
                MethodInfo handler = GetType().GetMethods().FirstOrDefault(m => m.IsDefined(typeof(MExceptionAttribute)));
                handler?.Invoke(this, new object[] { error.Message });

                return "{\"resultFlag\":-1,\"errorMsg\":\"" + error.Message + "\"}";
            }
        }
    }
}
