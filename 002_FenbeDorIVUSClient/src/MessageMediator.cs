/*
 * Keeps a process-wide table that maps any message key to one multicast delegate. One component
 * subscribes handlers with AddListener, and another invokes them with DispathMessageAsync or
 * GetDispathMessageResultAsync, without either holding a reference to the other. The first
 * listener fixes each key's delegate type; a later addition, removal or dispatch with a different
 * delegate shape is logged to the console instead of throwing. Removing the last handler deletes
 * the key. Handlers run in subscription order, and for a multicast chain the caller gets only the
 * last handler's Task or result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// 消息订阅中心
    /// </summary>
    public class MessageMediator : ISingletonDependency
    {
        //缓存所有订阅者
        static Dictionary<object, Delegate> messageDelegateDic = new Dictionary<object, Delegate>();


        /// <summary>
        /// True while the key has an entry. AddListener creates the entry, and RemoveListener or
        /// RemoveAllListener deletes it once no handler is left.
        /// </summary>
        public bool ContainsMessageType(object tIMElemType)
        {
            return messageDelegateDic.ContainsKey(tIMElemType);
        }

        #region AddListener


        /// <summary>
        /// Parameterless handler awaited by DispathMessageAsync(object). Each handler shape is its
        /// own nested delegate type, so the stored chain's exact runtime type can be compared on
        /// every later call.
        /// </summary>
        public delegate Task Act();
        /// <summary>
        /// Appends act to the key's chain. Adding the same delegate twice makes it run twice per
        /// dispatch, and one RemoveListener call takes out only one of the copies.
        /// </summary>
        public void AddListener(object messageType, Act act)
        {
            // Inserts a null placeholder first so the indexer below cannot throw
            // KeyNotFoundException; Delegate.Combine(null, act) then simply returns act.
            if (!messageDelegateDic.ContainsKey(messageType))
            {
                messageDelegateDic.Add(messageType, null);
            }


            Delegate d = messageDelegateDic[messageType];
            // The first stored delegate fixes the key's shape. GetType compares exact closed
            // delegate types, so a key holding an Act rejects an ActResult or an Act<int>. The
            // check is skipped while the slot is still null.
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型{messageType}添加不一致的签名的侦听器.当前的监听器有type {d.GetType().Name} 而监听器被添加了type{act.GetType().Name}");
                // On a mismatch the listener is not added, and the caller receives no exception or
                // return value to tell it so.
                return;
            }
            // Delegate.Combine returns a new invocation list with act at the end, which is why
            // dispatch order follows subscription order.
            messageDelegateDic[messageType] = (Act)Delegate.Combine((Act)messageDelegateDic[messageType], act);
        }


        /// <summary>
        /// Parameterless handler that yields a value, which GetDispathMessageResultAsync(object)
        /// awaits and returns.
        /// </summary>
        public delegate Task<object> ActResult();
        /// <summary>
        /// Same flow as the Act overload. Act and ActResult are different delegate types, so a
        /// single key cannot carry both kinds of handler, and whichever registers first wins.
        /// </summary>
        public void AddListener(object messageType, ActResult act)
        {
            if (!messageDelegateDic.ContainsKey(messageType))
            {
                messageDelegateDic.Add(messageType, null);
            }


            Delegate d = messageDelegateDic[messageType];
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型{messageType}添加不一致的签名的侦听器.当前的监听器有type {d.GetType().Name} 而监听器被添加了type{act.GetType().Name}");
                return;
            }
            // When several ActResult handlers share a key, invoking the chain returns only the
            // last one's Task, so a dispatch sees only that handler's value.
            messageDelegateDic[messageType] = (ActResult)Delegate.Combine((ActResult)messageDelegateDic[messageType], act);
        }


        /// <summary>
        /// T is part of the key's fixed shape. Act&lt;int&gt; and Act&lt;long&gt; on one key count
        /// as a mismatch even though the argument values would convert.
        /// </summary>
        public void AddListener<T>(object messageType, Act<T> act)
        {
            if (!messageDelegateDic.ContainsKey(messageType))
            {
                messageDelegateDic.Add(messageType, null);
            }

            Delegate d = messageDelegateDic[messageType];
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型{messageType}添加不一致的签名的侦听器. 当前的监听器有type{d.GetType().Name}而监听器被添加了type {act.GetType().Name}");
                return;
            }
            messageDelegateDic[messageType] = (Act<T>)Delegate.Combine((Act<T>)messageDelegateDic[messageType], act);
        }


        /// <summary>
        /// One-argument handler that yields a value, read back through
        /// GetDispathMessageResultAsync&lt;T&gt;.
        /// </summary>
        public delegate Task<object> ActResult<T>(T t);
        /// <summary>
        /// Same add-or-reject flow as the other overloads. A key already holding Act&lt;T&gt;
        /// refuses this ActResult&lt;T&gt;, and the reverse also holds.
        /// </summary>
        public void AddListener<T>(object messageType, ActResult<T> act)
        {
            if (!messageDelegateDic.ContainsKey(messageType))
            {
                messageDelegateDic.Add(messageType, null);
            }

            Delegate d = messageDelegateDic[messageType];
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型{messageType}添加不一致的签名的侦听器. 当前的监听器有type{d.GetType().Name}而监听器被添加了type {act.GetType().Name}");
                return;
            }
            messageDelegateDic[messageType] = (ActResult<T>)Delegate.Combine((ActResult<T>)messageDelegateDic[messageType], act);
        }


        /// <summary>
        /// Two-argument handler that yields a value, paired with
        /// GetDispathMessageResultAsync&lt;T1, T2&gt;.
        /// </summary>
        public delegate Task<object> ActResult<T1, T2>(T1 t1, T2 t2);
        /// <summary>
        /// Both T1 and T2 must match the stored chain's type exactly for the handler to be
        /// appended.
        /// </summary>
        public void AddListener<T1, T2>(object messageType, ActResult<T1, T2> act)
        {
            if (!messageDelegateDic.ContainsKey(messageType))
            {
                messageDelegateDic.Add(messageType, null);
            }

            Delegate d = messageDelegateDic[messageType];
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型{messageType}添加不一致的签名的侦听器. 当前的监听器有type{d.GetType().Name}而监听器被添加了type {act.GetType().Name}");
                return;
            }

            messageDelegateDic[messageType] = (ActResult<T1, T2>)Delegate.Combine((ActResult<T1, T2>)messageDelegateDic[messageType], act);
        }


        /// <summary>
        /// C# resolves nested type names regardless of declaration order, so this can follow the
        /// overload that uses it. It has no in/out variance, so Act&lt;object&gt; and
        /// Act&lt;string&gt; are unrelated types for the GetType checks.
        /// </summary>
        public delegate Task Act<T>(T t);


        public delegate Task Act<T1, T2>(T1 t1, T2 t2);
        /// <summary>
        /// Two-argument Act registration with the same placeholder, shape check and Combine steps
        /// as the one-argument form.
        /// </summary>
        public void AddListener<T1, T2>(object type, Act<T1, T2> act)
        {
            if (!messageDelegateDic.ContainsKey(type))
            {
                messageDelegateDic.Add(type, null);
            }
            Delegate d = messageDelegateDic[type];
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型{type}添加不一致的签名的侦听器. 当前的监听器有type{d.GetType().Name}  而监听器被添加了type {act.GetType().Name}");
                return;
            }
            messageDelegateDic[type] = (Act<T1, T2>)Delegate.Combine((Act<T1, T2>)messageDelegateDic[type], act);
        }


        public delegate Task Act<T1, T2, T3>(T1 t1, T2 t2, T3 t3);
        /// <summary>
        /// Three-argument form. A key first registered with Act&lt;T1, T2&gt; rejects this even if
        /// the first two type arguments agree.
        /// </summary>
        public void AddListener<T1, T2, T3>(object type, Act<T1, T2, T3> act)
        {
            if (!messageDelegateDic.ContainsKey(type))
            {
                messageDelegateDic.Add(type, null);
            }
            Delegate d = messageDelegateDic[type];
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型 {type} 添加不一致的签名的侦听器. 当前的监听器有type  {d.GetType().Name}  而监听器被添加了type {act.GetType().Name}");
                return;
            }
            messageDelegateDic[type] = (Act<T1, T2, T3>)Delegate.Combine((Act<T1, T2, T3>)messageDelegateDic[type], act);
        }


        public delegate Task Act<T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4);
        /// <summary>
        /// Four-argument form of the same add-or-reject logic.
        /// </summary>
        public void AddListener<T1, T2, T3, T4>(object type, Act<T1, T2, T3, T4> act)
        {
            if (!messageDelegateDic.ContainsKey(type))
            {
                messageDelegateDic.Add(type, null);
            }
            Delegate d = messageDelegateDic[type];
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型 {type} 添加不一致的签名的侦听器. 当前的监听器有type  {d.GetType().Name}  而监听器被添加了type {act.GetType().Name}");
                return;
            }
            messageDelegateDic[type] = (Act<T1, T2, T3, T4>)Delegate.Combine((Act<T1, T2, T3, T4>)messageDelegateDic[type], act);
        }


        public delegate Task Act<T1, T2, T3, T4, T5>(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5);
        /// <summary>
        /// Five-argument form, the widest shape the dispatcher can invoke.
        /// </summary>
        public void AddListener<T1, T2, T3, T4, T5>(object type, Act<T1, T2, T3, T4, T5> act)
        {
            if (!messageDelegateDic.ContainsKey(type))
            {
                messageDelegateDic.Add(type, null);
            }
            Delegate d = messageDelegateDic[type];
            if (d != null && d.GetType() != act.GetType())
            {
                Console.WriteLine($"尝试为事件类型 {type} 添加不一致的签名的侦听器. 当前的监听器有type  {d.GetType().Name}  而监听器被添加了type {act.GetType().Name}");
                return;
            }
            messageDelegateDic[type] = (Act<T1, T2, T3, T4, T5>)Delegate.Combine((Act<T1, T2, T3, T4, T5>)messageDelegateDic[type], act);
        }


        #endregion

        #region RemoveListener


        /// <summary>
        /// Removes one occurrence of the listener. An unknown key, a null slot and a shape mismatch
        /// are each only logged, so this never throws for those cases.
        /// </summary>
        public void RemoveListener(object type, Act listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {

                Delegate d = messageDelegateDic[type];

                // A null slot arises when AddListener combined a null listener into a new key.
                if (d == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{d.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                }
                else
                {
                    // Delegate.Remove takes out the last matching occurrence. A listener that was
                    // never subscribed leaves the chain unchanged, and nothing is logged.
                    messageDelegateDic[type] = (Act)Delegate.Remove((Act)messageDelegateDic[type], listenerBeingRemoved);

                    // Delegate.Remove returns null once the chain is empty. Deleting the key then
                    // makes ContainsMessageType false and lets a handler of a different shape
                    // register on that key.
                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }

                }
            }
            else
            {
                Console.WriteLine($"(试图将侦听器删除为 \"{type}\" 但是Messenger并不知道这个事件类型.");
            }
        }

        /// <summary>
        /// ActResult counterpart of the Act removal above. It takes the same three logged branches
        /// and drops the key when the chain empties.
        /// </summary>
        public void RemoveListener(object type, ActResult listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {

                Delegate d = messageDelegateDic[type];

                if (d == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{d.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                }
                else
                {
                    // Removing one ActResult handler changes which handler is last in the chain,
                    // and therefore whose value later dispatches return.
                    messageDelegateDic[type] = (ActResult)Delegate.Remove((ActResult)messageDelegateDic[type], listenerBeingRemoved);

                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }

                }
            }
            else
            {
                Console.WriteLine($"(试图将侦听器删除为 \"{type}\" 但是Messenger并不知道这个事件类型.");
            }
        }

        /// <summary>
        /// Removes a one-argument ActResult handler. T must match the registered type exactly, or
        /// the mismatch branch logs.
        /// </summary>
        public void RemoveListener<T>(object type, ActResult<T> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {

                Delegate d = messageDelegateDic[type];

                if (d == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{d.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                }
                else
                {
                    messageDelegateDic[type] = (ActResult<T>)Delegate.Remove((ActResult<T>)messageDelegateDic[type], listenerBeingRemoved);

                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }

                }
            }
            else
            {
                Console.WriteLine($"(试图将侦听器删除为 \"{type}\" 但是Messenger并不知道这个事件类型.");
            }
        }


        /// <summary>
        /// Two-argument ActResult removal with the same rules.
        /// </summary>
        public void RemoveListener<T1, T2>(object type, ActResult<T1, T2> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {

                Delegate d = messageDelegateDic[type];

                if (d == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{d.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                }
                else
                {
                    messageDelegateDic[type] = (ActResult<T1, T2>)Delegate.Remove((ActResult<T1, T2>)messageDelegateDic[type], listenerBeingRemoved);

                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }

                }
            }
            else
            {
                Console.WriteLine($"(试图将侦听器删除为 \"{type}\" 但是Messenger并不知道这个事件类型.");
            }
        }


        /// <summary>
        /// Delegate equality compares target and method. A method group naming the same method on
        /// the same instance therefore removes the handler, while a separately written lambda does
        /// not match and leaves the chain as it was.
        /// </summary>
        public void RemoveListener<T>(object type, Act<T> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {

                Delegate d = messageDelegateDic[type];

                if (d == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{d.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                }
                else
                {
                    messageDelegateDic[type] = (Act<T>)Delegate.Remove((Act<T>)messageDelegateDic[type], listenerBeingRemoved);

                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }

                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }


        /// <summary>
        /// Two-argument Act removal. Its unknown-key message is in English, unlike the Chinese
        /// messages of the ActResult overloads.
        /// </summary>
        public void RemoveListener<T1, T2>(object type, Act<T1, T2> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {

                Delegate d = messageDelegateDic[type];

                if (d == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{d.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                }
                else
                {
                    messageDelegateDic[type] = (Act<T1, T2>)Delegate.Remove((Act<T1, T2>)messageDelegateDic[type], listenerBeingRemoved);

                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }

                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }


        /// <summary>
        /// Three-argument removal with the same branch structure.
        /// </summary>
        public void RemoveListener<T1, T2, T3>(object type, Act<T1, T2, T3> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {
                Delegate d = messageDelegateDic[type];
                if (d == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{d.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                }
                else
                {
                    messageDelegateDic[type] = (Act<T1, T2, T3>)Delegate.Remove((Act<T1, T2, T3>)messageDelegateDic[type], listenerBeingRemoved);

                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }

                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }


        /// <summary>
        /// Four-argument removal.
        /// </summary>
        public void RemoveListener<T1, T2, T3, T4>(object type, Act<T1, T2, T3, T4> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {

                Delegate d = messageDelegateDic[type];

                if (d == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{d.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                }
                else
                {
                    messageDelegateDic[type] = (Act<T1, T2, T3, T4>)Delegate.Remove((Act<T1, T2, T3, T4>)messageDelegateDic[type], listenerBeingRemoved);

                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }

                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }


        /// <summary>
        /// Five-argument removal, mirroring the widest AddListener overload.
        /// </summary>
        public void RemoveListener<T1, T2, T3, T4, T5>(object type, Act<T1, T2, T3, T4, T5> listenerBeingRemoved)
        {
            if (messageDelegateDic.ContainsKey(type))
            {

                Delegate d = messageDelegateDic[type];

                if (d == null)
                {
                    Console.WriteLine($"试图删除事件类型为\"{type}\" 的监听器，但是当前监听器是null.");
                }
                else if (d.GetType() != listenerBeingRemoved.GetType())
                {
                    Console.WriteLine($"尝试用不一致的签名来删除事件类型{type}的监听器. 当前的监听器有类型{d.GetType().Name}监听器被删除的类型为 {listenerBeingRemoved.GetType().Name}");
                }
                else
                {
                    messageDelegateDic[type] = (Act<T1, T2, T3, T4, T5>)Delegate.Remove((Act<T1, T2, T3, T4, T5>)messageDelegateDic[type], listenerBeingRemoved);

                    if (messageDelegateDic[type] == null)
                    {
                        messageDelegateDic.Remove(type);
                    }

                }
            }
            else
            {
                Console.WriteLine($"Attempting to remove listener for type \"{type}\" but Messenger doesn't know about this event type.");
            }
        }


        #endregion

        #region Remove
        /// <summary>
        /// Drops every handler on the key at once, whatever its delegate shape, so the key can then
        /// be registered afresh with any shape.
        /// </summary>
        public void RemoveAllListener(object type)
        {
            if (messageDelegateDic.ContainsKey(type))
            {

                messageDelegateDic[type] = null;
                messageDelegateDic.Remove(type);
            }
            else
            {
                Console.WriteLine($"试图将侦听器删除为 \"{type}\" 但是Messenger并不知道这个事件类型.");
            }
        }

        /// <summary>
        /// The dictionary is static, so this empties the table for every MessageMediator instance
        /// and every subscriber in the process.
        /// </summary>
        public void RemoveAllListener()
        {
            messageDelegateDic?.Clear();
        }
        #endregion

        #region Dispath
        /// <summary>
        /// Runs all Act handlers for the key. An absent key does nothing and logs nothing, while a
        /// key registered with another shape gets the "no such event type" message.
        /// </summary>
        public async Task DispathMessageAsync(object type)
        {
            bool moshiFound = messageDelegateDic.TryGetValue(type, out Delegate d);


            if (moshiFound)
            {
                // Invoking a multicast Act calls each handler in turn and returns only the last
                // one's Task, so only that Task is awaited here. An exception thrown synchronously
                // by one handler stops the handlers after it.
                if (d is Act d1)
                {
                    await d1();
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                    await Task.CompletedTask;
                }
            }
        }


        /// <summary>
        /// Returns the last ActResult handler's awaited value. An absent key or a different shape
        /// yields null without logging, and the caller cannot tell that apart from a handler that
        /// returned null.
        /// </summary>
        public async Task<object> GetDispathMessageResultAsync(object type)
        {
            bool moshiFound = messageDelegateDic.TryGetValue(type, out Delegate d);

            if (moshiFound)
            {
                if (d is ActResult d1)
                {
                    return await d1();
                }
            }

            return null;
        }


        /// <summary>
        /// T comes from param's static type at the call site. A handler stored as
        /// ActResult&lt;string&gt; is found only when the argument is typed string; passing the
        /// same string through an object variable makes T object, and the result is null.
        /// </summary>
        public async Task<object> GetDispathMessageResultAsync<T>(object type, T param)
        {
            bool moshiFound = messageDelegateDic.TryGetValue(type, out Delegate d);

            if (moshiFound)
            {
                if (d is ActResult<T> d1)
                {
                    return await d1(param);

                }
            }

            return null;
        }



        /// <summary>
        /// Both type arguments are inferred from the arguments' static types and must equal those
        /// used in AddListener, or null comes back.
        /// </summary>
        public async Task<object> GetDispathMessageResultAsync<T1, T2>(object type, T1 param1, T2 param2)
        {
            bool moshiFound = messageDelegateDic.TryGetValue(type, out Delegate d);

            if (moshiFound)
            {
                if (d is ActResult<T1, T2> d1)
                {
                    return await d1(param1, param2);
                }
            }

            return null;
        }

        /// <summary>
        /// Example: a key registered with Act&lt;int&gt; and dispatched with 5L infers T as long.
        /// The pattern then fails, and the unknown-event message is logged instead of calling the
        /// handler.
        /// </summary>
        public async Task DispathMessageAsync<T>(object type, T param1)
        {
            bool moshiFound = messageDelegateDic.TryGetValue(type, out Delegate d);


            if (moshiFound)
            {
                if (d is Act<T> d1)
                {
                    await d1(param1);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                    await Task.CompletedTask;
                }
            }
        }

        /// <summary>
        /// Two-argument dispatch. Apart from the arity, the rules for a missing key, a shape
        /// mismatch and multicast awaiting are the same as in the one-argument form.
        /// </summary>
        public async Task DispathMessageAsync<T1, T2>(object type, T1 param1, T2 param2)
        {
            bool moshiFound = messageDelegateDic.TryGetValue(type, out Delegate d);


            if (moshiFound)
            {
                if (d is Act<T1, T2> d1)
                {
                    await d1(param1, param2);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                    await Task.CompletedTask;
                }
            }
        }
        /// <summary>
        /// Three-argument dispatch. All three inferred types must match the registered Act&lt;T1,
        /// T2, T3&gt;.
        /// </summary>
        public async Task DispathMessageAsync<T1, T2, T3>(object type, T1 param1, T2 param2, T3 param3)
        {
            bool moshiFound = messageDelegateDic.TryGetValue(type, out Delegate d);


            if (moshiFound)
            {
                if (d is Act<T1, T2, T3> d1)
                {
                    await d1(param1, param2, param3);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                    await Task.CompletedTask;
                }
            }
        }

        /// <summary>
        /// Four-argument dispatch with the same lookup, pattern match and logging.
        /// </summary>
        public async Task DispathMessageAsync<T1, T2, T3, T4>(object type, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            bool moshiFound = messageDelegateDic.TryGetValue(type, out Delegate d);


            if (moshiFound)
            {
                if (d is Act<T1, T2, T3, T4> d1)
                {
                    await d1(param1, param2, param3, param4);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                    await Task.CompletedTask;
                }
            }
        }

        /// <summary>
        /// Five-argument dispatch. As with the others, only the last subscribed handler's Task is
        /// awaited.
        /// </summary>
        public async Task DispathMessageAsync<T1, T2, T3, T4, T5>(object type, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
        {
            bool moshiFound = messageDelegateDic.TryGetValue(type, out Delegate d);


            if (moshiFound)
            {
                if (d is Act<T1, T2, T3, T4, T5> d1)
                {
                    await d1(param1, param2, param3, param4, param5);
                }
                else
                {
                    Console.WriteLine($"没有这样的事件类型为 {type}");
                    await Task.CompletedTask;
                }
            }
        }
        #endregion

    }
}
