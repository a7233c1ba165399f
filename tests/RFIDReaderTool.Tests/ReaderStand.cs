using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using RFIDReaderTool.Common.Model;

namespace RFIDReaderTool.Tests
{
    // A reader that keeps what is set on it and answers what it is given (else a default), for the update list's rows and the
    // selected reader. FxReader, HHReader and ScannerReader hold WPF colours, which Mono lacks; a proxy class
    // emitted for IReader would load them too, so this one is not emitted.
    internal class ReaderStand : RealProxy
    {
        private readonly Dictionary<string, object> values;

        public ReaderStand(Dictionary<string, object> values = null) : base(typeof(IReader))
        {
            this.values = values ?? new Dictionary<string, object>();
        }

        public IReader Reader => (IReader)GetTransparentProxy();

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            object value = null;
            if (call.MethodName.StartsWith("set_"))
                values[call.MethodName.Substring(4)] = call.InArgs[0];
            else
                values.TryGetValue(call.MethodName.Substring(4), out value);
            Type type = ((MethodInfo)call.MethodBase).ReturnType;
            if (value == null && type.IsValueType && type != typeof(void))
                value = Activator.CreateInstance(type);
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }
}
