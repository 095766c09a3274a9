/*
 * Stand-in for the XML-RPC client library CookComputing.XmlRpc, which no registry serves here.
 * A small working client with only the members the program calls: a proxy method carries the
 * remote name in its XmlRpcMethod attribute, Invoke posts a methodCall over HTTP to Url within
 * Timeout and turns the reply into the proxy method's return type; a fault becomes an
 * XmlRpcFaultException whose Message reads "[code] faultString".
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace CookComputing.XmlRpc
{
    public interface IXmlRpcProxy
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        public readonly string Method;

        public XmlRpcMethodAttribute(string method)
        {
            Method = method;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcBeginAttribute : XmlRpcMethodAttribute
    {
        public XmlRpcBeginAttribute(string method) : base(method)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcEndAttribute : XmlRpcMethodAttribute
    {
        public XmlRpcEndAttribute(string method) : base(method)
        {
        }
    }

    public class XmlRpcStruct : Hashtable
    {
    }

    public class XmlRpcFaultException : Exception
    {
        /// <summary>
        /// The real library's exception also exposes FaultCode and FaultString. This stub keeps
        /// them only inside Message.
        /// </summary>
        public XmlRpcFaultException(int faultCode, string faultString)
            : base("[" + faultCode + "] " + faultString)
        {
        }
    }

    public class XmlRpcClientProtocol
    {
        public string Url = "";
        public int Timeout = 100000;

        public object Invoke(string methodName, params object[] parameters)
        {
            return Invoke(this, methodName, parameters);
        }

        public IAsyncResult BeginInvoke(string methodName, object[] parameters, object clientObj, AsyncCallback callback, object state)
        {
            Task<object> call = Task.Factory.StartNew(s => Invoke(clientObj, methodName, parameters), state);
            if (callback != null)
                call.ContinueWith(t => callback(t));
            return call;
        }

        public object EndInvoke(IAsyncResult asr)
        {
            return ((Task<object>)asr).GetAwaiter().GetResult();
        }

        private object Invoke(object clientObj, string methodName, object[] parameters)
        {
            MethodInfo method = clientObj.GetType().GetMethod(methodName);
            XmlRpcMethodAttribute remote = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));

            StringBuilder call = new StringBuilder("<?xml version=\"1.0\"?><methodCall><methodName>");
            call.Append(SecurityElement.Escape(remote.Method)).Append("</methodName><params>");
            foreach (object p in parameters)
                call.Append("<param>").Append(Serialize(p)).Append("</param>");
            call.Append("</params></methodCall>");
            byte[] body = Encoding.UTF8.GetBytes(call.ToString());

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.Timeout = Timeout;
            request.ReadWriteTimeout = Timeout;
            request.ContentLength = body.Length;
            using (Stream s = request.GetRequestStream())
                s.Write(body, 0, body.Length);

            XmlDocument reply = new XmlDocument();
            using (WebResponse response = request.GetResponse())
            using (Stream s = response.GetResponseStream())
                reply.Load(s);

            XmlNode fault = reply.SelectSingleNode("/methodResponse/fault/value");
            if (fault != null)
            {
                Hashtable f = (Hashtable)Parse(fault);
                throw new XmlRpcFaultException(Convert.ToInt32(f["faultCode"]), (string)f["faultString"]);
            }
            object result = Parse(reply.SelectSingleNode("/methodResponse/params/param/value"));
            Type type = method.ReturnType;
            if (result == null || type.IsInstanceOfType(result))
                return result;
            return Convert.ChangeType(result, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Anything not listed, including DateTime, structs and arrays, goes out as a string here.
        /// The real library encodes those as dateTime.iso8601, struct and array.
        /// </summary>
        private static string Serialize(object value)
        {
            string inner;
            if (value is byte[])
                inner = "<base64>" + Convert.ToBase64String((byte[])value) + "</base64>";
            else if (value is int)
                inner = "<i4>" + ((int)value).ToString(CultureInfo.InvariantCulture) + "</i4>";
            else if (value is bool)
                inner = "<boolean>" + ((bool)value ? "1" : "0") + "</boolean>";
            else if (value is double)
                inner = "<double>" + ((double)value).ToString("R", CultureInfo.InvariantCulture) + "</double>";
            else
                inner = "<string>" + SecurityElement.Escape(Convert.ToString(value, CultureInfo.InvariantCulture)) + "</string>";
            return "<value>" + inner + "</value>";
        }

        private static object Parse(XmlNode value)
        {
            XmlElement typed = value.SelectSingleNode("*") as XmlElement;
            if (typed == null)
                return value.InnerText;
            string text = typed.InnerText;
            switch (typed.Name)
            {
                case "i4":
                case "int":
                    return int.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "boolean":
                    return text.Trim() == "1";
                case "double":
                    return double.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "base64":
                    return Convert.FromBase64String(text.Trim());
                case "struct":
                    XmlRpcStruct members = new XmlRpcStruct();
                    foreach (XmlNode m in typed.SelectNodes("member"))
                        members[m.SelectSingleNode("name").InnerText] = Parse(m.SelectSingleNode("value"));
                    return members;
                case "array":
                    XmlNodeList items = typed.SelectNodes("data/value");
                    object[] array = new object[items.Count];
                    for (int i = 0; i < items.Count; i++)
                        array[i] = Parse(items[i]);
                    return array;
                // A dateTime.iso8601 value comes back as its text in this stub, whereas the real
                // library gives a DateTime.
                default:
                    return text;
            }
        }
    }
}
