/*
 * XML-RPC client proxies, built on XML-RPC.NET, for four remote calls: mg.version, file.get,
 * file.exist and init.pda. Each class offers a blocking call and a Begin/End pair for asynchronous
 * use. Each End method must be given the IAsyncResult returned by the matching Begin call. The End
 * methods catch any failure and return a fallback instead of throwing: the exception message for
 * the version, null for the two file calls and 0 for InitPda.
 */
using System;
using CookComputing.XmlRpc;
using System.Windows.Forms;

namespace eBorne.WebService.Interfaces
{
    class version : XmlRpcClientProtocol
    {
        [XmlRpcMethod("mg.version")]
        public string getversion(string user,
                                                   string encryptedpassword)
        {
            // Invoke looks up the C# method by the name passed here and reads its XmlRpcMethod
            // attribute to get the remote name, so this string must match the method name if the
            // method is renamed.
            return (string)this.Invoke("getversion", new object[] { user, encryptedpassword });
        }

        public IAsyncResult BeginGetVersion(string user, string encryptedPassword, AsyncCallback callback, Object state)
        {
            // BeginInvoke resolves "getversion" the same way, so the remote call made is still
            // mg.version.
            return this.BeginInvoke("getversion", new object[] {user, encryptedPassword}, this, callback, state);
        }

        public string EndGetVersion(IAsyncResult asr)
        {
            try
            {
                return (string)this.EndInvoke(asr);
            }
            catch(Exception e)
            {
                // On failure the exception text is returned in place of the version string.
                return e.Message;
            }
        }
    }

    class fileget : XmlRpcClientProtocol
    {
        [XmlRpcMethod("file.get")]
        public byte[] getFile(string user,
                                            string encryptedpassword,
                                            byte[] name)
        {
            // The name travels as a byte array, which XML-RPC.NET sends as base64, and the file
            // contents come back as base64 decoded into a byte array.
            return (byte[])this.Invoke("getFile", new object[] {user, encryptedpassword, name});
        }

        [XmlRpcBegin("file.get")]
        public IAsyncResult BeginGetFile(string user, string encryptedPassword, byte[] name, AsyncCallback callback, Object state)
        {
            return this.BeginInvoke("getFile", new object[] { user, encryptedPassword, name }, this, callback, state);
        }

        [XmlRpcEnd("file.get")]
        public byte[] EndGetFile(IAsyncResult asr)
        {
            try
            {
                return (byte[])this.EndInvoke(asr);
            }
            catch
            {
                // Here null stands for any failure of the call, whatever its cause.
                return null;
            }
        }
    }

    class fileExist : XmlRpcClientProtocol
    {
        [XmlRpcMethod("file.exist")]
        public byte[] existFile(string user,
                                            string encryptedpassword,
                                            byte[] filtre, byte[] type)
        {
            // Both filtre and type are sent as base64 byte arrays, and the reply is read back as a
            // byte array too.
            return (byte[])this.Invoke("existFile", new object[] { user, encryptedpassword, filtre, type });
        }

        [XmlRpcBegin("file.exist")]
        public IAsyncResult BeginExistFile(string user, string encryptedPassword, byte[] filtre, byte[] type, AsyncCallback callback, Object state)
        {
            return this.BeginInvoke("existFile", new object[] { user, encryptedPassword, filtre, type }, this, callback, state);
        }

        [XmlRpcEnd("file.exist")]
        public byte[] EndExistFile(IAsyncResult asr)
        {
            try
            {
                return (byte[])this.EndInvoke(asr);
            }
            catch
            {
                // As with EndGetFile, a null result stands for any failure of the call.
                return null;
            }

        }
    }

    class initPda : XmlRpcClientProtocol
    {
        [XmlRpcMethod("init.pda")]
        public int InitPda(string user,
                                  string encryptedpassword,
                                  string id, int module)
        {
            // The result is unboxed as an int, so the remote method must return an XML-RPC integer
            // for this cast to succeed.
            return (int)this.Invoke("InitPda", new object[] { user, encryptedpassword, id, module });
        }

        public IAsyncResult BeginInitPda(string user, string encryptedPassword, string id, int module, AsyncCallback callback, Object state)
        {
            return this.BeginInvoke("InitPda", new object[] { user, encryptedPassword, id, module }, this, callback, state);
        }

        public int EndInitPda( IAsyncResult asr)
        {
            try
            {
                return (int)this.EndInvoke(asr);
            }
            catch
            {
                // Here 0 stands for any failure, so a remote result of 0 cannot be told apart from
                // an error at this level.
                return 0;
            }
        }
    }
}
