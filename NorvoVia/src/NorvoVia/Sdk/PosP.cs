/*
 * Runs the SDK's two network paths in the background. PosPSocket sends a TLV request packed by
 * TlvUtil over TCP and hands the checked response TLVs to a SocketResponseListener. RemoteCaller
 * turns web commands into flat JSON, records the pending command in the shared PosPCaller statics,
 * and starts a RemoteHttp for each call. RemoteHttp posts the JSON, reduces the reply to a success
 * code and a text, and calls back into RemoteCaller.onRemoteResponse. There, logins are finished
 * and other replies are forwarded to the caller's listener. A successful reply is forwarded only
 * if it still matches the current listener and command id.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;

namespace NorvoVia.Sdk
{
    /// <summary>
    /// Makes one TCP round trip on a BackgroundWorker, so each instance serves a single request.
    /// The result is reported through the listener given to the constructor once the worker
    /// completes.
    /// </summary>
    internal class PosPSocket
    {
        private SocketResponseListener mListener;
        private NorvoViaListener mNorvoViaListener;
        private BackgroundWorker mWorker = new BackgroundWorker();

        private int mIntTransId;
        private string mStrServer;
        private int mIntPort;
        /// <summary>
        /// Set to PosPCaller.FAIL at the start of DoWork. It becomes SUCCESS only after the
        /// response has been parsed and checked.
        /// </summary>
        private int mIntSuccess;
        /// <summary>
        /// Holds the error text for the listener. On success it stays empty.
        /// </summary>
        private string response = "";
        private List<Tlv> mRequestTlvs;
        private List<Tlv> mResponseTlvs;


        public PosPSocket(NorvoViaListener norvoViaListener, SocketResponseListener listener,
            string server, int port, int transId, List<Tlv> requestTlvs)
        {
            mListener = listener;
            mIntPort = port;
            mStrServer = server;
            mIntTransId = transId;
            mRequestTlvs = requestTlvs;
            mNorvoViaListener = norvoViaListener;
            // DoWork runs on a thread-pool thread. RunWorkerCompleted is raised through the
            // starting thread's synchronization context when there is one, so the listener is
            // called back there.
            mWorker.DoWork += new DoWorkEventHandler(DoWork);
            mWorker.RunWorkerCompleted += CompletedWork;
        }

        public void execute()
        {
            // BackgroundWorker throws InvalidOperationException if it is started again while busy,
            // so call this once per instance.
            mWorker.RunWorkerAsync();
        }

        protected void DoWork(object sender, DoWorkEventArgs e)
        {
            byte[] buf = null;
            // Assume failure, so that any early exception or short reply leaves FAIL in place.
            mIntSuccess = PosPCaller.FAIL;
            try
            {
                // IPAddress.Parse accepts only a literal address. A host name throws
                // FormatException, and the catch below reports its message.
                IPAddress ip = IPAddress.Parse(mStrServer);
                IPEndPoint ipe = new IPEndPoint(ip, mIntPort);
                // The socket is created for InterNetwork (IPv4), so the server must be an IPv4
                // address.
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(ipe);

                // packRequest returns a hex string. getHexByte turns it into the raw bytes that
                // are sent.
                string strReq = TlvUtil.packRequest(mRequestTlvs);
                byte[] data = ByteUtil.getHexByte(strReq);
                socket.Send(data, data.Length, SocketFlags.None);

                int receivedLength;
                int bufLength = 1024 * 5;
                byte[] buffer = new byte[bufLength];

                MemoryStream ms = new MemoryStream();
                // Keeps reading in 5 KB chunks until Receive returns 0, which happens when the
                // server closes its side. A reply may therefore span several reads, and all of
                // them are collected in the MemoryStream.
                while ((receivedLength = socket.Receive(buffer, bufLength, SocketFlags.None)) != 0)
                {
                    ms.Write(buffer, 0, receivedLength);
                }
                buf = ms.ToArray();
                ms.Close();

                socket.Shutdown(SocketShutdown.Both);
                socket.Close();

                // Response parsing starts at byte offset 15, so anything shorter is reported as
                // bad data, with the received bytes in hex.
                if (buf == null || buf.Length < 15)
                {
                    response = "PosP响应数据异常：" + ByteUtil.getHexStr(buf);
                }
                else
                {
                    // buildResponseTlvList throws when parsing fails or when a code, trace,
                    // terminal, shop or MAC check fails. The catch below then makes that
                    // exception's message the response text and mIntSuccess stays FAIL.
                    mResponseTlvs = TlvUtil.buildResponseTlvList(mIntTransId, mRequestTlvs, buf);
                    mIntSuccess = PosPCaller.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                response = ex.Message;
            }
        }

        protected void CompletedWork(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork has finished. mResponseTlvs is still null when the request failed
            // before parsing succeeded.
            mListener.onSocketResponse(mNorvoViaListener, mIntTransId, mIntSuccess, response, mResponseTlvs);
        }
    }

    /// <summary>
    /// Sends web-server commands and handles their replies, keeping shared session state in
    /// PosPCaller statics: the current user, the POS and shop ids, and the pending command id.
    /// </summary>
    public class RemoteCaller : PosPCaller, RemoteResponseListener
    {
        /// <summary>
        /// Static, so every instance shares it. Each constructor call overwrites it with its source
        /// argument.
        /// </summary>
        public static string mUserSource = "10001";

        /// <summary>
        /// These ids are stored in PosPCaller.mIntCommandId before each call and compared again
        /// when the reply arrives.
        /// </summary>
        public const int TRANS_ID_SIGN_IN_POS = 1000;
        public const int TRANS_ID_LOGIN_USER = 1001;
        public const int TRANS_ID_LOGIN_POS = 1002;
        public const int TRANS_ID_SEND_VERIFY_CODE = 1003;
        public const int TRANS_ID_RESET_PASSWORD_BY_MOBILE = 1004;
        public const int TRANS_ID_MODIFY_PASSWORD = 1005;
        public const int TRANS_ID_FIND_ALL_USER = 1006;
        public const int TRANS_ID_MODIFY_USER = 1007;
        public const int TRANS_ID_ADD_USER = 1008;

        public const int TRANS_ID_GET_TRANSACTION_LIST = 1029;
        public const int TRANS_ID_GET_TRANSACTION = 1030;
        public const int TRANS_ID_GET_TRANSACTION_SUM = 1040;

        private string mStrWebServer = "";
        private string mStrWebCode;
        private string mStrWebVersion;
        /// <summary>
        /// Login name remembered by loginUser, so that loginResponse can create the User with it.
        /// </summary>
        private string mStrLogin = "";


        public RemoteCaller(string web, string webCode, string webVersion, 
            string posp, int port, string source)
        {
            mStrPosP = posp;
            mIntPosPPort = port;
            mStrWebServer = web;
            // Writes a static list in PosPCaller, so the last constructed RemoteCaller sets it for
            // all instances.
            PosPCaller.mListTransType = TransType.getListTransType();
            mStrWebCode = webCode;
            mStrWebVersion = webVersion;
            mUserSource = source;
        }

        /// <summary>
        /// Clears the shared session. Setting the command id to -1 means no pending command
        /// matches, so later successful replies are dropped in onRemoteResponse.
        /// </summary>
        public void logout()
        {
            PosPCaller.mUser = null;
            bWaiting = false;
            PosPCaller.mIntCommandId = -1;
        }

        /// <summary>
        /// Builds a flat JSON object by hand. Keys are inserted as they are, and values are quoted
        /// and escaped by JsonConvert.ToString. For example {{"rowId","7"}} gives {"rowId":"7"}.
        /// For an empty array only "}" is returned, because "{" is added together with the first
        /// pair.
        /// </summary>
        private string getJsonString(string[][] p)
        {
            string req = "";
            bool bFirst = true;
            for (int i = 0; i < p.Length; i++ )
            {
                if(bFirst)
                {
                    req += "{";
                    bFirst = false;
                }
                else
                {
                    req += ",";
                }
                req += string.Format("\"{0}\":{1}", p[i][0], JsonConvert.ToString(p[i][1]));
            }
            req += "}";
            return req;
        }

        private void callRemote(NorvoViaListener listener, string command, string[][] p)
        {
            // RemoteHttp takes the current command id at construction, so mIntCommandId must be
            // set before this call. The reply then carries that id back to onRemoteResponse.
            bWaiting = true;
            new RemoteHttp(listener, this, mStrWebServer,
                mStrWebCode, mStrWebVersion,
                PosPCaller.mIntCommandId).execute(command, getJsonString(p));
        }

        // 1 交易列表查询
        public void getRealTimeTransAndCouponList(NorvoViaListener listener, string searchType, string searchId,
            string startDate, string endDate, int page, int rows)
        {
            // Each command runs only when the base class initCall(listener, false, 0) returns
            // true. Otherwise nothing is sent from here.
            if (initCall(listener, false, 0))
            {
                PosPCaller.mIntCommandId = TRANS_ID_GET_TRANSACTION_LIST;
                string[][] p = new string[][]{
                    new string[]{"searchType", searchType},
                    new string[]{"searchId", searchId},
                    new string[]{"startDate", startDate},
                    new string[]{"endDate", endDate},
                    new string[]{"page", String.Format("{0}", page)},
                    new string[]{"rows", String.Format("{0}", rows)},
                };
                callRemote(listener, "getRealTimeTransAndCouponList", p);
            }
        }

        // 2 交易统计
        public void getRealTimeTransSum(NorvoViaListener listener, string searchType, string searchId, string startDate, string endDate)
        {
            if (initCall(listener, false, 0))
            {
                PosPCaller.mIntCommandId = TRANS_ID_GET_TRANSACTION_SUM;
                string[][] p = new string[][]{
                    new string[]{"searchType", searchType},
                    new string[]{"searchId", searchId},
                    new string[]{"startDate", startDate},
                    new string[]{"endDate", endDate},
                };
                callRemote(listener, "getRealTimeTransSum", p);
            }
        }

        // 3 交易详情查询
        public void getTransAndCouponInfo(NorvoViaListener listener, string rowId)
        {
            if (initCall(listener, false, 0))
            {
                PosPCaller.mIntCommandId = TRANS_ID_GET_TRANSACTION;
                string[][] p = new string[][]{
                    new string[]{"rowId", rowId}
                };
                callRemote(listener, "getTransAndCouponInfo", p);
            }
        }

        //修改密码
        public void modifyPassword(NorvoViaListener listener, string userName, string passwordOld, string passwordNew)
        {
            if (initCall(listener, false, 0))
            {
                PosPCaller.mIntCommandId = TRANS_ID_MODIFY_PASSWORD;
                string[][] p = new string[][]{
                    new string[]{"userName", userName},
                    new string[]{"passWord", passwordOld},
                    new string[]{"newPassWord", passwordNew}
                };
                callRemote(listener, "modifyPWD", p);
            }
        }

        // WEB用户登录
        public void loginUser(NorvoViaListener listener, string strName, string strPassword)
        {
            if (initCall(listener, false, 0))
            {
                // Keeps TRANS_ID_LOGIN_POS when loginPos has already set it, so loginResponse
                // takes the POS branch. Every other login is tagged as a web user login.
                if(PosPCaller.mIntCommandId != TRANS_ID_LOGIN_POS)
                {
                    PosPCaller.mIntCommandId = TRANS_ID_LOGIN_USER;
                }
                string[][] p = new string[][]{
                    new string[]{"userName", strName},
                    new string[]{"passWord", strPassword},
                    new string[]{"userSource", mUserSource}
                };
                // Saved before the request goes out, because loginResponse reads it when the reply
                // arrives.
                mStrLogin = strName;
                callRemote(listener, "loginUser", p);
            }
        }

        // POS用户登录
        public void loginPos(NorvoViaListener listener, string strName, string strPassword)
        {
            // Set before delegating, so loginUser keeps the POS id. It is set even if initCall
            // then refuses the call.
            PosPCaller.mIntCommandId = TRANS_ID_LOGIN_POS;
            loginUser(listener, strName, strPassword);
        }

        // 手机动态密码找回密码
        public void resetPasswordByMobile(NorvoViaListener listener,
            string mobile, string verifyCode, string password)
        {
            if (initCall(listener, false, 0))
            {
                PosPCaller.mIntCommandId = TRANS_ID_RESET_PASSWORD_BY_MOBILE;
                string[][] p = new string[][]{
                    new string[]{"username", mobile},
                    new string[]{"verificationcode", verifyCode},
                    new string[]{"password", password}
                };
                callRemote(listener, "retrievePassword", p);
            }
        }

        // POS机签到
        public void signInPos(NorvoViaListener listener, string shopId, string posId)
        {
            if (initCall(listener, false, 0))
            {
                // POS sign-in sends no web request. It builds a logged-in POS user named "Pos_"
                // plus posId, stores the shop and POS ids in the shared statics, and then calls
                // callDownLoadKek.
                PosPCaller.mUser = new User("Pos_" + posId);
                PosPCaller.mUser.setUserType(User.USER_TYPE_POS);
                PosPCaller.mUser.setStatus(User.STATUS_LOGINED);
                PosPCaller.mUser.setLoginTime(DateTime.Now);

                PosPCaller.mStrPosId = posId;
                PosPCaller.mUser.setPosId(PosPCaller.mStrPosId);
                PosPCaller.mStrPointId = shopId;
                PosPCaller.mUser.setPointId(PosPCaller.mStrPointId);
                PosPCaller.mIntCommandId = TRANS_ID_SIGN_IN_POS;
                callDownLoadKek();
            }
        }

        //发送验证码
        public void sendVerifyCode(NorvoViaListener listener, string userName)
        {
            if (initCall(listener, false, 0))
            {
                PosPCaller.mIntCommandId = TRANS_ID_SEND_VERIFY_CODE;
                string[][] p = new string[][]{
                    new string[]{"username", userName}
                };
                callRemote(listener, "sendVerCode", p);
            }
        }

        // 查询门店下所有用户
        public void findAllUser(NorvoViaListener listener)
        {
            if (initCall(listener, false, 0))
            {
                PosPCaller.mIntCommandId = TRANS_ID_FIND_ALL_USER;
                string[][] p = new string[][]{
                    new string[]{"shopid",
                        PosPCaller.mUser.getWangdianUuid()}
                };
                callRemote(listener, "findAll", p);
            }
        }

        //菜单权限检查
        private bool checkMenuSwitch(string menu)
        {
            string menuLogin = PosPCaller.mUser.getMenu();
            if(!menu.Equals(menuLogin))
            {
                for (int i = 0; i < menuLogin.Length; i++)
                {
                    if(menuLogin[i] == '0' && menu[i] == '1')
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // 修改用户信息
        public void modifyUser(NorvoViaListener listener,
            string id, string name, string enable, string password, string menuSwitch, string userType)
        {            
            if (initCall(listener, false, 0))
            {
                //如果修改自己
                if (id.Equals(PosPCaller.mUser.getId()))
                {
                    responseToListener(TRANS_ID_MODIFY_USER, PosPCaller.FAIL_199, "抱歉，您不能修改自己的信息！");
                }
                else if (!checkMenuSwitch(menuSwitch))
                {
                    // A menu grant beyond the caller's own menus is rejected locally with
                    // FAIL_198.
                    responseToListener(TRANS_ID_MODIFY_USER, PosPCaller.FAIL_198, "抱歉，您不能分配自己没有的权限菜单！");
                }
                else
                {
                    PosPCaller.mIntCommandId = TRANS_ID_MODIFY_USER;
                    string[][] p = new string[][]{
                        new string[]{"ID", id},
                        new string[]{"name", name},
                        new string[]{"enable", enable},
                        new string[]{"password", password},
                        new string[]{"menuSwitch", menuSwitch},
                        new string[]{"userType", userType}
                    };
                    callRemote(listener, "modifyOperator", p);
                }
            }
        }

        // 添加信息
        public void addUser(NorvoViaListener listener,
            string login, string name, string enable, string password, string menuSwitch, string userType, string terminalNum)
        {
            if (initCall(listener, false, 0))
            {
                if (!checkMenuSwitch(menuSwitch))
                {
                    responseToListener(TRANS_ID_ADD_USER, PosPCaller.FAIL_198, "抱歉，您不能分配自己没有的权限菜单！");
                }
                else
                {
                    PosPCaller.mIntCommandId = TRANS_ID_ADD_USER;
                    string[][] p = new string[][]{
                        new string[]{"username", login},
                        new string[]{"name", name},
                        new string[]{"enable", enable},
                        new string[]{"password", password},
                        new string[]{"menuSwitch", menuSwitch},
                        new string[]{"userType", userType},
                        new string[]{"terminalNum", terminalNum},
                        new string[]{"shopId", PosPCaller.mUser.getWangdianUuid()}
                    };
                    callRemote(listener, "addOperator", p);
                }
            }
        }

        //Web接口完成时的响应处理
        public void onRemoteResponse(NorvoViaListener norvoViaListener, int command, int success, string response)
        {
            if (success == PosPCaller.SUCCESS)
            {
                if ((norvoViaListener == listener) && (PosPCaller.mIntCommandId == command))
                {
                    switch(command)
                    {
                        case TRANS_ID_LOGIN_USER:
                        case TRANS_ID_LOGIN_POS:
                            loginResponse(response);
                            return;
                    }
                    responseToListener(PosPCaller.mIntCommandId, success, response);
                }
            }
            else
            {
                responseToListener(command, success, response);
            }
        }

        //登录响应处理
        private void loginResponse(string response)
        {
            int success = PosPCaller.FAIL;
            JObject json = JObject.Parse(response);
            //停用
            if(json.GetValue("enable").ToString().Equals("0"))
            {
                response = "该用户为停用状态！";
            }
            else
            {
                PosPCaller.mUser = new User(mStrLogin);
                PosPCaller.mUser.setSigning(int.Parse(json.GetValue("signing").ToString()));
                PosPCaller.mUser.setId(json.GetValue("userid").ToString());
                PosPCaller.mUser.setUserType(Convert.ToInt32(json.GetValue("userType").ToString()));
                PosPCaller.mUser.setShopUuid(json.GetValue("shopId").ToString());
                PosPCaller.mUser.setWangdianUuid(json.GetValue("wangdianId").ToString());
                PosPCaller.mUser.setShopName(json.GetValue("shopName").ToString());
                // Uses an explicit string cast instead of ToString, so a missing photo_url gives
                // null rather than throwing.
                PosPCaller.mUser.setShopLogoUrl((string)json.GetValue("photo_url"));
                PosPCaller.mUser.setStatus(User.STATUS_LOGINED);
                PosPCaller.mUser.setLoginTime(DateTime.Now);
                if (PosPCaller.mIntCommandId == TRANS_ID_LOGIN_POS)
                {
                    //已签约
                    if(PosPCaller.mUser.getSigning() == 1)
                    {
                        if (PosPCaller.mUser.getUserType() == User.USER_TYPE_MANAGER ||
                            PosPCaller.mUser.getUserType() == User.USER_TYPE_OPERATOR)
                        {
                            PosPCaller.mStrPointId = json.GetValue("shopNumber").ToString();
                            PosPCaller.mUser.setPointId(PosPCaller.mStrPointId);
                            PosPCaller.mStrPosId = json.GetValue("terminalNum").ToString();
                            PosPCaller.mUser.setPosId(PosPCaller.mStrPosId);
                            callDownLoadKek();
                            return;
                        }
                        else
                        {
                            response = "该用户不是POS用户！";
                            success = PosPCaller.FAIL_996;
                        }
                    }
                    else
                    {
                        response = "该用户尚未签约！";
                        success = PosPCaller.FAIL_997;
                    }
                }
                else
                {
                    success = PosPCaller.SUCCESS;
                }
            }
            // Reached on every path except the successful POS login, which returns early after
            // callDownLoadKek.
            responseToListener(PosPCaller.mIntCommandId, success, response);
        }
    }

    /// <summary>
    /// Makes one HTTP POST on a BackgroundWorker and reports a success code and a text to a
    /// RemoteResponseListener, tagged with the command id given at construction.
    /// </summary>
    internal class RemoteHttp
    {
        private BackgroundWorker mWorker = new BackgroundWorker();
        private int mIntCommand;
        private string mStrServer = "";
        private string response = "";
        private RemoteResponseListener mListener;
        private NorvoViaListener mNorvoViaListener;
        private string mStrCode;
        private string mStrVersion;

        public RemoteHttp(NorvoViaListener norvoViaListener, RemoteResponseListener listener, string server, 
            string code, string version, int command)
        {
            mIntCommand = command;
            mListener = listener;
            mStrServer = server;
            mNorvoViaListener = norvoViaListener;
            mStrCode = code;
            mStrVersion = version;
            mWorker.DoWork += new DoWorkEventHandler(DoWork);
            mWorker.RunWorkerCompleted += CompletedWork;
        }

        public void execute(string marked, string json)
        {
            // The command name and the JSON are passed to the worker together as a two-element
            // array.
            mWorker.RunWorkerAsync(new string[] { marked, json});
        }

        protected void DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string[] ss = (e.Argument as string[]);
                // The command name, code and version are appended to the URL without escaping. The
                // JSON is URL-escaped and sent as the jsonStr field of a UTF-8 form body.
                string url = mStrServer + "?marked=" + ss[0]
                    + "&code=" + mStrCode + "&version=" + mStrVersion;
                byte[] body = Encoding.UTF8.GetBytes("jsonStr=" + Uri.EscapeDataString(ss[1]));
                HttpWebRequest httpRequest = WebRequest.Create(url) as HttpWebRequest;
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/x-www-form-urlencoded";
                httpRequest.ContentLength = body.Length;
                using (Stream requestStream = httpRequest.GetRequestStream())
                    requestStream.Write(body, 0, body.Length);
                // GetResponse throws WebException for failed connections and for error statuses,
                // and the catch below handles it.
                HttpWebResponse httpResponse = httpRequest.GetResponse() as HttpWebResponse;
                Stream responseStream = httpResponse.GetResponseStream();
                StreamReader responseReader = new StreamReader(responseStream, Encoding.GetEncoding("UTF-8"));
                response = responseReader.ReadToEnd();

                responseReader.Close();
                responseStream.Close();
                httpResponse.Close();
            }
            catch (WebException ex)
            {
                // This text is not JSON, so JObject.Parse in CompletedWork fails on it and the
                // listener gets the fixed remote-failure text instead.
                response = "网络繁忙，请稍后再试！\n 错误：" + ex.Message;
            }
        }

        /// <summary>
        /// Only rspCode "000" counts as success, and then the whole reply body is passed on. For
        /// any other code the text becomes rspDesc, or a fixed busy message for "99995". If the
        /// body is not JSON or lacks either field, the fixed remote-failure text is used.
        /// </summary>
        protected void CompletedWork(object sender, RunWorkerCompletedEventArgs e)
        {
            int success = PosPCaller.FAIL;
            try
            {
                JObject json = JObject.Parse(response);
                string rspCode = json.GetValue("rspCode").ToString();
                string rspDesc = json.GetValue("rspDesc").ToString();

                if (rspCode != null && !"".Equals(rspCode) && rspCode.Equals("000"))
                {
                    success = PosPCaller.SUCCESS;
                }
                else
                {
                    response = rspDesc;
                    if (rspCode == "99995")
                    {
                        response = "系统网络繁忙，请稍后再试！";
                    }
                }
            }
            catch (Exception)
            {
                response = "@远程调用失败@";
            }
            // With no listener the result is discarded.
            if (mListener != null)
            {
                mListener.onRemoteResponse(mNorvoViaListener, mIntCommand, success, response);
            }
        }        
    }
}
