// Stand-in for the PosP payment gateway and the web platform, which are billing and sign-in
// services that cannot be had here. It listens on 127.0.0.1 only:
//   mono PlatformStandIn.exe <posp port> <web port> [web path] [accounts file]
// PosP: the TLV frames PosPCaller sends (keys issued at sign-in, MACs checked and sent); the
// payments it is sent are kept in memory. Web: the commands RemoteCaller sends, answered from
// accounts.json and those payments. Verification codes, which would go out by SMS, are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;

namespace PlatformStandIn
{
    public class Program
    {
        static readonly Encoding GBK = Encoding.GetEncoding("GBK");
        static readonly object mLock = new object();
        static readonly Random mRandom = new Random();
        static JObject mAccounts;
        static readonly List<JObject> mRecords = new List<JObject>();
        static readonly Dictionary<string, byte[][]> mKeys = new Dictionary<string, byte[][]>(); // 终端 -> kek, pin, mac
        static readonly Dictionary<string, string> mVerifyCodes = new Dictionary<string, string>();
        static int mSerial = 0;
        static string mWebPath;
        static int mWebPort;

        public static void Main(string[] args)
        {
            int posPPort = int.Parse(args[0]);
            mWebPort = int.Parse(args[1]);
            mWebPath = "/" + (args.Length > 2 ? args[2] : "");
            string file = args.Length > 3 ? args[3] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.json");
            mAccounts = JObject.Parse(File.ReadAllText(file));
            TcpListener posP = new TcpListener(IPAddress.Loopback, posPPort);
            posP.Start();
            HttpListener web = new HttpListener();
            web.Prefixes.Add("http://127.0.0.1:" + mWebPort + "/");
            web.Start();
            new Thread(() => { while (true) { HttpListenerContext c = web.GetContext(); ThreadPool.QueueUserWorkItem(_ => serveWeb(c)); } }) { IsBackground = true }.Start();
            Console.WriteLine("PosP 127.0.0.1:" + posPPort + "  Web http://127.0.0.1:" + mWebPort + mWebPath);
            while (true)
            {
                TcpClient client = posP.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => servePosP(client));
            }
        }

        #region 共用
        static byte[] des3(byte[] key, byte[] data, bool encrypt)
        {
            TripleDES alg = TripleDES.Create();
            alg.Mode = CipherMode.ECB;
            alg.Padding = PaddingMode.None;
            ICryptoTransform t = encrypt ? alg.CreateEncryptor(key, null) : alg.CreateDecryptor(key, null);
            return t.TransformFinalBlock(data, 0, data.Length);
        }

        static byte[] randomKey()
        {
            byte[] key = new byte[16];
            lock (mRandom) mRandom.NextBytes(key);
            return key;
        }

        static string next(string format)
        {
            lock (mLock) return (++mSerial).ToString(format);
        }

        static string yuan(long cents)
        {
            return (cents / 100m).ToString("0.00");
        }

        static JToken find(string list, string key, string value)
        {
            return mAccounts[list].FirstOrDefault(u => (string)u[key] == value);
        }
        #endregion

        #region PosP
        static void servePosP(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] head = readFully(stream, 2);
                byte[] frame = readFully(stream, head[0] * 256 + head[1]);
                List<Tlv> request = new List<Tlv>();
                for (int pos = 13; pos + 8 <= frame.Length;)
                {
                    int tag = int.Parse(Encoding.ASCII.GetString(frame, pos, 3));
                    int length = int.Parse(Encoding.ASCII.GetString(frame, pos + 4, 4));
                    byte[] value = new byte[length];
                    Array.Copy(frame, pos + 8, value, 0, length);
                    request.Add(new Tlv(tag, length, GBK.GetString(value), value));
                    pos += 8 + length;
                }
                byte[] reply = ByteUtil.getHexByte(TlvUtil.packRequest(answer(request)));
                stream.Write(reply, 0, reply.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
            finally
            {
                client.Close();
            }
        }

        static byte[] readFully(Stream stream, int length)
        {
            byte[] data = new byte[length];
            for (int read = 0, n; read < length; read += n)
            {
                if ((n = stream.Read(data, read, length - read)) == 0) throw new IOException("连接已关闭");
            }
            return data;
        }

        static string value(List<Tlv> tlvs, int tag)
        {
            Tlv t = TlvUtil.getTlv(tlvs, tag);
            return t == null ? null : t.getValue();
        }

        static void add(List<Tlv> tlvs, int tag, string v)
        {
            if (v != null) tlvs.Add(new Tlv(tag, GBK.GetByteCount(v), v, null));
        }

        static List<Tlv> answer(List<Tlv> request)
        {
            int transId = int.Parse(value(request, 1));
            string terminal = value(request, 8) + value(request, 7);
            List<Tlv> reply = new List<Tlv>();
            add(reply, 1, (transId + 10000).ToString());
            foreach (int tag in new int[] { 2, 3, 4, 5, 7, 8 }) add(reply, tag, value(request, tag));
            lock (mLock)
            {
                string error = null;
                JToken term = mAccounts["terminals"].FirstOrDefault(t => (string)t["shopNumber"] + (string)t["terminalNum"] == terminal);
                byte[][] keys;
                mKeys.TryGetValue(terminal, out keys);
                if (term == null)
                    error = "终端未登记";
                else if (transId == PosPCaller.TRANS_ID_DOWNLOAD_KEK)
                    downloadKek(request, reply, terminal);
                else if (transId == PosPCaller.TRANS_ID_SIGN_IN)
                    error = keys == null ? "请先下载密钥" : signIn(reply, term, keys);
                else if (keys == null || keys[2] == null || TlvUtil.getTlv(request, 99) == null
                    || ByteUtil.getHexStr(TlvUtil.getTlv(request, 99).getValueByte()) != ByteUtil.getHexStr(TlvUtil.getMac(request, ByteUtil.getHexStr(keys[2]))))
                    error = "MAC校验错";
                else
                    error = transaction(transId, request, reply, term, keys);
                if (error != null)
                {
                    reply.RemoveAll(t => t.getTag() > 8);
                    add(reply, 25, error.Substring(0, 2).All(char.IsDigit) ? error.Substring(0, 2) : "25");
                    add(reply, 26, error.TrimStart("0123456789 ".ToCharArray()));
                    return reply;
                }
                add(reply, 25, reply.Any(t => t.getTag() == 25) ? null : "00");
                if (TlvUtil.getTlv(request, 99) != null)
                    reply.Add(new Tlv(99, 8, "", TlvUtil.getMac(reply, ByteUtil.getHexStr(keys[2]))));
                return reply;
            }
        }

        static void downloadKek(List<Tlv> request, List<Tlv> reply, string terminal)
        {
            byte[] kek = randomKey();
            mKeys[terminal] = new byte[][] { kek, null, null };
            byte[] transport = ByteUtil.getHexByte(value(request, 8) + "F" + value(request, 7) + value(request, 2));
            byte[] tag91 = des3(transport, kek, true).Concat(des3(kek, new byte[8], true).Take(4)).ToArray();
            reply.Add(new Tlv(91, tag91.Length, "", tag91));
        }

        static string signIn(List<Tlv> reply, JToken term, byte[][] keys)
        {
            add(reply, 80, (string)term["channels"]);
            add(reply, 81, (string)term["couponTypes"]);
            for (int i = 1; i <= 2; i++)
            {
                keys[i] = randomKey();
                add(reply, 91 + i, ByteUtil.getHexStr(des3(keys[0], keys[i], true)) + ByteUtil.getHexStr(des3(keys[i], new byte[8], true), 0, 4));
            }
            add(reply, 94, (string)term["shopName"]);
            byte[] menu = ByteUtil.getHexByte((string)term["menu"]);
            reply.Add(new Tlv(96, menu.Length, "", menu));
            return null;
        }

        static JObject record(List<Tlv> request, int transId, long amount, string state)
        {
            string now = DateTime.Now.ToString("yyyyMMddHHmmss");
            TransType type = TransType.getListTransType().FirstOrDefault(t => t.mIntTransCode == transId);
            string[] cancel = PosPCaller.TRANS_ARRAY_FOR_CANCEL.FirstOrDefault(c => c[0] == transId.ToString());
            JObject r = new JObject();
            r["rowId"] = next("D8");
            r["transId"] = transId;
            r["transCode"] = cancel != null ? cancel[1] : transId.ToString();
            r["transName"] = type != null ? type.mStrName : transId == PosPCaller.TRANS_ID_RETURN_DEAL ? "退货" : transId == PosPCaller.TRANS_ID_REVERSE_DEAL ? "冲正" : transId.ToString();
            r["channelName"] = "";
            r["orderNo"] = now + next("D6");
            r["refNum"] = next("D12");
            r["traceNo"] = value(request, 4);
            r["batchNo"] = value(request, 5);
            r["shopNumber"] = value(request, 8);
            r["termCode"] = value(request, 7);
            r["transDate"] = now;
            r["amount"] = amount;
            r["refund"] = 0L;
            r["coupon"] = 0L;
            r["state"] = state;
            r["bankNo"] = value(request, 10) ?? value(request, 13) ?? "";
            r["couponCode"] = value(request, 14) ?? "";
            r["actName"] = "";
            r["orig"] = "";
            mRecords.Add(r);
            return r;
        }

        static JObject findRecord(string key, string v, List<Tlv> request)
        {
            return mRecords.FirstOrDefault(r => (string)r[key] == v && (string)r["termCode"] == value(request, 7) && (string)r["shopNumber"] == value(request, 8));
        }

        // 原交易被撤销、退货或冲正，新记录指向原交易
        static void reverseOf(JObject orig, JObject r, string state, List<Tlv> reply)
        {
            orig["state"] = state;
            r["orig"] = orig["rowId"];
            r["orderNo"] = orig["orderNo"];
            r["channelName"] = orig["channelName"];
            add(reply, 9, (string)r["refNum"]);
            add(reply, 29, r["amount"].ToString());
        }

        static byte[] couponList(IEnumerable<JToken> coupons)
        {
            List<byte> b = new List<byte>(Encoding.ASCII.GetBytes(coupons.Count().ToString("D2") + coupons.Count() + "0000"));
            foreach (JToken c in coupons)
            {
                b.Add(ByteUtil.getHexByte((string)c["channel"])[0]);
                b.Add(ByteUtil.getHexByte((string)c["type"])[0]);
                b.AddRange(ByteUtil.getBytes(20, (string)c["code"]));
                b.AddRange(ByteUtil.getHexByte(((string)c["price"]).PadLeft(10, '0')));
                b.Add((byte)(string.IsNullOrEmpty((string)c["password"]) ? 0 : 1));
                b.AddRange(ByteUtil.getBytes(20, (string)c["name"]));
            }
            return b.ToArray();
        }

        // 校验券：未使用，需要密码时核对tag16的PIN块
        static string checkCoupon(JToken c, List<Tlv> request, byte[] pinKey)
        {
            if (c == null) return "25原交易不存在：券号无效";
            if ((bool?)c["used"] == true) return "25券已使用";
            if (!string.IsNullOrEmpty((string)c["password"]))
            {
                Tlv pin = TlvUtil.getTlv(request, 16);
                string block = pin == null ? "" : ByteUtil.getHexStr(des3(pinKey, pin.getValueByte(), false));
                if (block.Length != 16 || block.Substring(2, Convert.ToInt32(block.Substring(1, 1), 16)) != (string)c["password"])
                    return "55密码错误";
            }
            return null;
        }

        static string transaction(int transId, List<Tlv> request, List<Tlv> reply, JToken term, byte[][] keys)
        {
            long amount;
            long.TryParse(value(request, 29), out amount);
            JObject r, orig;
            JToken coupon;
            switch (transId)
            {
                case PosPCaller.TRANS_ID_COUPON_CODE_SEARCH:
                case PosPCaller.TRANS_ID_COUPON_MOBILE_SEARCH:
                case PosPCaller.TRANS_ID_COUPON_BANK_SEARCH:
                    string key = transId == PosPCaller.TRANS_ID_COUPON_CODE_SEARCH ? "code" : transId == PosPCaller.TRANS_ID_COUPON_MOBILE_SEARCH ? "mobile" : "card";
                    string v = value(request, transId == PosPCaller.TRANS_ID_COUPON_CODE_SEARCH ? 14 : transId == PosPCaller.TRANS_ID_COUPON_MOBILE_SEARCH ? 13 : 10);
                    List<JToken> found = mAccounts["coupons"].Where(c => (string)c[key] == v && (bool?)c["used"] != true).Take(5).ToList();
                    if (found.Count == 0) return "25无可用的券";
                    byte[] list = couponList(found);
                    reply.Add(new Tlv(32, list.Length, "", list));
                    return null;
                case PosPCaller.TRANS_ID_COUPON_CODE_CHECK:
                case PosPCaller.TRANS_ID_COUPON_MOBILE_CHECK:
                case PosPCaller.TRANS_ID_COUPON_BANK_CHECK:
                    coupon = find("coupons", "code", value(request, 14));
                    string error = checkCoupon(coupon, request, keys[1]);
                    if (error != null) return error;
                    coupon["used"] = true;
                    long price = long.Parse((string)coupon["price"]);
                    r = record(request, transId, amount, "交易成功");
                    r["coupon"] = Math.Min(price, amount);
                    r["actName"] = coupon["name"];
                    foreach (int tag in new int[] { 10, 13, 14 }) add(reply, tag, value(request, tag));
                    add(reply, 9, (string)r["refNum"]);
                    add(reply, 29, amount.ToString());
                    add(reply, 33, r["coupon"].ToString());
                    add(reply, 37, Math.Max(0, amount - price).ToString());
                    add(reply, 95, (string)coupon["name"]);
                    return null;
                case PosPCaller.TRANS_ID_COUPON_MEITUAN_SEARCH:
                    coupon = find("coupons", "code", value(request, 14));
                    if (coupon == null || (bool?)coupon["used"] == true) return "25券号无效";
                    add(reply, 32, ((string)coupon["name"]).PadRight(20) + coupon["price"]);
                    return null;
                case PosPCaller.TRANS_ID_COUPON_DIANPING_SEARCH:
                case PosPCaller.TRANS_ID_COUPON_MEITUAN_CHECK:
                case PosPCaller.TRANS_ID_COUPON_DIANPING_CHECK:
                    coupon = find("coupons", "code", value(request, 14));
                    if (coupon == null || (bool?)coupon["used"] == true) return "25券号无效";
                    if (transId != PosPCaller.TRANS_ID_COUPON_DIANPING_SEARCH)
                    {
                        coupon["used"] = true;
                        r = record(request, transId, long.Parse((string)coupon["price"]), "交易成功");
                        r["actName"] = coupon["name"];
                        add(reply, 9, (string)r["refNum"]);
                    }
                    else
                        add(reply, 9, "");
                    add(reply, 14, value(request, 14));
                    add(reply, 29, transId == PosPCaller.TRANS_ID_COUPON_MEITUAN_CHECK ? null : value(request, 29) ?? "1");
                    add(reply, 95, (string)coupon["name"]);
                    return null;
                case PosPCaller.TRANS_ID_CANCEL_DEAL:
                    orig = findRecord("refNum", value(request, 22), request);
                    if (orig == null) return "25原交易不存在";
                    if ((string)orig["state"] != "交易成功") return "12原交易已" + orig["state"];
                    r = record(request, transId, (long)orig["amount"], "交易成功");
                    add(reply, 14, value(request, 14));
                    foreach (int tag in new int[] { 20, 22, 24 }) add(reply, tag, value(request, tag));
                    add(reply, 33, orig["coupon"].ToString());
                    reverseOf(orig, r, "撤销", reply);
                    return null;
                case PosPCaller.TRANS_ID_RETURN_DEAL:
                    orig = findRecord("refNum", value(request, 22), request);
                    if (orig == null) return "25原交易不存在";
                    if (amount <= 0 || amount > (long)orig["amount"] - (long)orig["refund"]) return "13退货金额无效";
                    orig["refund"] = (long)orig["refund"] + amount;
                    r = record(request, transId, amount, "交易成功");
                    foreach (int tag in new int[] { 22, 23 }) add(reply, tag, value(request, tag));
                    reverseOf(orig, r, "已退货", reply);
                    return null;
                case PosPCaller.TRANS_ID_REVERSE_DEAL:
                    orig = findRecord("traceNo", value(request, 20), request);
                    if (orig == null) return "25原交易不存在";
                    r = record(request, transId, (long)orig["amount"], "交易成功");
                    foreach (int tag in new int[] { 20, 24 }) add(reply, tag, value(request, tag));
                    reverseOf(orig, r, "已冲正", reply);
                    reply.RemoveAll(t => t.getTag() == 9 || t.getTag() == 29);
                    return null;
                case PosPCaller.TRANS_ID_SETTLE:
                    List<JObject> done = mRecords.Where(x => (string)x["termCode"] == value(request, 7) && (string)x["shopNumber"] == value(request, 8) && x["settled"] == null).ToList();
                    done.ForEach(x => x["settled"] = true);
                    add(reply, 34, done.Count + ";" + done.Sum(x => (string)x["orig"] == "" ? (long)x["amount"] : -(long)x["amount"]));
                    return null;
            }
            TransType type = TransType.getListTransType().FirstOrDefault(t => t.mIntTransCode == transId || t.mIntTransCodeSearch == transId);
            if (type == null && transId != PosPCaller.TRANS_ID_PAY_DIANPING_CONFIRM) return "40不支持的交易";
            if (value(request, 35) != null)
            {
                // 查询、退款、闪惠确认：按订单号找原交易
                orig = findRecord("orderNo", value(request, 35), request);
                if (orig == null) return "25原交易不存在";
                if (type != null && type.mIntTransCodeSearch == transId)
                {
                    add(reply, 9, (string)orig["refNum"]);
                    add(reply, 25, (string)orig["state"] == "等待支付" ? "Z1" : "00");
                    add(reply, 29, orig["amount"].ToString());
                    add(reply, 35, (string)orig["orderNo"]);
                    add(reply, 38, (string)orig["channelName"]);
                    add(reply, 39, ((long)orig["amount"] - (long)orig["coupon"]).ToString());
                    return null;
                }
                if (transId == PosPCaller.TRANS_ID_PAY_DIANPING_CONFIRM)
                {
                    add(reply, 9, (string)orig["refNum"]);
                    add(reply, 29, orig["amount"].ToString());
                    add(reply, 35, (string)orig["orderNo"]);
                    add(reply, 38, (string)orig["channelName"]);
                    return null;
                }
                if (amount <= 0 || amount > (long)orig["amount"] - (long)orig["refund"]) return "13退款金额无效";
                orig["refund"] = (long)orig["refund"] + amount;
                r = record(request, transId, amount, "交易成功");
                reverseOf(orig, r, "已退货", reply);
                add(reply, 35, (string)r["orderNo"]);
                add(reply, 38, (string)r["channelName"]);
                return null;
            }
            if (amount <= 0) return "13交易金额无效";
            string code = value(request, 36);
            r = record(request, transId, amount, code == null ? "等待支付" : "交易成功");
            // 统一支付按付款码前缀识别渠道
            r["channelName"] = code == null ? "" : code.StartsWith("1") ? "微信" : code.StartsWith("2") ? "支付宝" : type.mStrName;
            add(reply, 9, (string)r["refNum"]);
            add(reply, 29, amount.ToString());
            add(reply, 35, (string)r["orderNo"]);
            add(reply, 36, code == null ? "http://127.0.0.1:" + mWebPort + mWebPath + "/pay?bill=" + r["orderNo"] : null);
            add(reply, 38, (string)r["channelName"]);
            return null;
        }
        #endregion

        #region Web
        static void serveWeb(HttpListenerContext c)
        {
            JObject rsp;
            try
            {
                lock (mLock)
                {
                    if (c.Request.Url.AbsolutePath == mWebPath + "/pay")
                        rsp = scanQr(c.Request.QueryString["bill"]);
                    else if (c.Request.Url.AbsolutePath != mWebPath)
                        rsp = fail("404", "无此接口");
                    else
                    {
                        // jsonStr 在表单正文中
                        string form = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                        rsp = command(c.Request.QueryString["marked"], JObject.Parse(Uri.UnescapeDataString(form.Substring(form.IndexOf("jsonStr=") + 8))));
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                rsp = fail("99999", e.Message);
            }
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(rsp.ToString());
                c.Response.ContentType = "application/json; charset=utf-8";
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(c.Request.Url + " " + e.Message);
            }
        }

        static JObject fail(string code, string desc)
        {
            return new JObject { ["rspCode"] = code, ["rspDesc"] = desc };
        }

        // 顾客扫描二维码付款
        static JObject scanQr(string bill)
        {
            JObject r = mRecords.LastOrDefault(x => (string)x["orderNo"] == bill && (string)x["state"] == "等待支付");
            if (r == null) return fail("001", "订单不存在或已支付");
            r["state"] = "交易成功";
            r["channelName"] = "微信";
            return fail("000", "支付成功");
        }

        static IEnumerable<JObject> search(JObject p, string format)
        {
            string[] id = ((string)p["searchId"]).Split(';');
            DateTime start = DateTime.ParseExact((string)p["startDate"], format, null);
            DateTime end = DateTime.ParseExact((string)p["endDate"], format, null);
            if (format.Length == 10) end = end.AddDays(1);
            return mRecords.Where(r =>
            {
                DateTime d = time(r);
                bool mine = (string)p["searchType"] == "3" ? id.Length > 1 && (string)r["shopNumber"] == id[0] && (string)r["termCode"] == id[1]
                    : mAccounts["users"].Any(u => (string)u["wangdianId"] == id[0] && (string)u["shopNumber"] == (string)r["shopNumber"]);
                return mine && d >= start && d < end;
            });
        }

        static DateTime time(JObject r)
        {
            return DateTime.ParseExact((string)r["transDate"], "yyyyMMddHHmmss", null);
        }

        static string transName(JObject r)
        {
            return (string)r["state"] == "交易成功" ? (string)r["transName"] : r["transName"] + "（" + r["state"] + "）";
        }

        static JObject command(string marked, JObject p)
        {
            JObject rsp = fail("000", "成功");
            JToken user;
            switch (marked)
            {
                case "loginUser":
                    user = find("users", "login", (string)p["userName"]);
                    if (user == null || (string)user["password"] != (string)p["passWord"]) return fail("001", "用户名或密码错误！");
                    foreach (string k in new string[] { "enable", "signing", "userType", "userid", "shopId", "wangdianId", "shopName", "shopNumber", "terminalNum" })
                        rsp[k] = user[k];
                    return rsp;
                case "modifyPWD":
                    user = find("users", "login", (string)p["userName"]);
                    if (user == null || (string)user["password"] != (string)p["passWord"]) return fail("001", "原密码错误！");
                    user["password"] = p["newPassWord"];
                    return rsp;
                case "sendVerCode":
                    if (find("users", "login", (string)p["username"]) == null) return fail("001", "该手机号未注册！");
                    mVerifyCodes[(string)p["username"]] = next("D6");
                    Console.WriteLine("验证码 " + p["username"] + ": " + mVerifyCodes[(string)p["username"]]);
                    return rsp;
                case "retrievePassword":
                    string verify;
                    if (!mVerifyCodes.TryGetValue((string)p["username"], out verify) || verify != (string)p["verificationcode"]) return fail("002", "验证码错误！");
                    mVerifyCodes.Remove((string)p["username"]);
                    find("users", "login", (string)p["username"])["password"] = p["password"];
                    return rsp;
                case "findAll":
                    rsp["userList"] = new JArray(mAccounts["users"].Where(u => (string)u["wangdianId"] == (string)p["shopid"])
                        .Select(u => new JObject { ["ID"] = u["userid"], ["username"] = u["login"], ["name"] = u["name"], ["enable"] = u["enable"], ["userType"] = u["userType"], ["menuSwitch"] = u["menuSwitch"], ["terminalNum"] = u["terminalNum"] }));
                    return rsp;
                case "modifyOperator":
                    user = find("users", "userid", (string)p["ID"]);
                    if (user == null) return fail("001", "操作员不存在！");
                    foreach (string k in new string[] { "name", "enable", "menuSwitch", "userType" }) user[k] = p[k];
                    if (!string.IsNullOrEmpty((string)p["password"])) user["password"] = p["password"];
                    return rsp;
                case "addOperator":
                    if (find("users", "login", (string)p["username"]) != null) return fail("001", "该手机号已存在！");
                    JToken shop = find("users", "wangdianId", (string)p["shopId"]);
                    if (shop == null) return fail("001", "门店不存在！");
                    JObject added = (JObject)shop.DeepClone();
                    added["login"] = p["username"];
                    added["userid"] = next("D4");
                    foreach (string k in new string[] { "name", "enable", "password", "menuSwitch", "userType", "terminalNum" }) added[k] = p[k];
                    ((JArray)mAccounts["users"]).Add(added);
                    rsp["userid"] = added["userid"];
                    return rsp;
                case "getRealTimeTransAndCouponList":
                    List<JObject> rows = search(p, "yyyy-MM-dd").Reverse().ToList();
                    int page = int.Parse((string)p["page"]), size = int.Parse((string)p["rows"]);
                    rsp["total"] = rows.Count.ToString();
                    rsp["page"] = page.ToString();
                    rsp["dayTicketList"] = new JArray(rows.Skip((page - 1) * size).Take(size).Select(r => new JObject
                    {
                        ["rowId"] = r["rowId"], ["transCode"] = r["transCode"], ["transStateDesc"] = r["state"], ["totalFee"] = yuan((long)r["amount"]),
                        ["refNum"] = r["refNum"], ["orderNo"] = r["orderNo"], ["transdate"] = time(r).ToString("yyyy-MM-dd HH:mm:ss"),
                        ["channelName"] = r["channelName"], ["transName"] = transName(r)
                    }));
                    return rsp;
                case "getRealTimeTransSum":
                    rsp["dayTicketList"] = new JArray(search(p, "yyyyMMddHHmmss").GroupBy(r => r["channelName"] + "|" + transName(r)).Select(g => new JObject
                    {
                        ["channelName"] = g.First()["channelName"], ["transName"] = transName(g.First()), ["transCount"] = g.Count().ToString(), ["amount_all"] = yuan(g.Sum(r => (long)r["amount"]))
                    }));
                    return rsp;
                case "getTransAndCouponInfo":
                    JObject row = mRecords.FirstOrDefault(r => (string)r["rowId"] == (string)p["rowId"]);
                    if (row == null) return fail("001", "交易不存在！");
                    JObject o = mRecords.FirstOrDefault(r => (string)r["rowId"] == (string)row["orig"]) ?? new JObject();
                    JToken t = mAccounts["terminals"].First(x => (string)x["terminalNum"] == (string)row["termCode"]);
                    string[] keys = { "rowId", "orderNo", "transCode", "channelName", "transName", "refNum", "traceNo", "batchNo", "bankNo", "couponCode", "actName", "termCode" };
                    foreach (string k in keys) rsp[k] = row[k];
                    rsp["validFlag"] = row["state"];
                    rsp["transStateDesc"] = row["state"];
                    rsp["merchName"] = t["shopName"];
                    rsp["shopName"] = t["shopName"];
                    rsp["outRefundNo"] = "";
                    rsp["cashbackTime"] = "";
                    rsp["actType"] = "";
                    rsp["totalFee"] = yuan((long)row["amount"]);
                    rsp["payAmt"] = yuan((long)row["amount"] - (long)row["coupon"]);
                    rsp["refundFee"] = yuan((long)row["refund"]);
                    rsp["couponAmt"] = yuan((long)row["coupon"]);
                    rsp["transDate"] = time(row).ToString("yyyy-MM-dd HH:mm:ss");
                    rsp["origTermCode"] = o["termCode"] ?? "";
                    rsp["origBatchNo"] = o["batchNo"] ?? "";
                    rsp["origTransName"] = o["transName"] ?? "";
                    rsp["origTraceNo"] = o["traceNo"] ?? "";
                    rsp["origTransDate"] = o["transDate"] ?? "";
                    rsp["origRefNum"] = o["refNum"] ?? "";
                    return rsp;
            }
            return fail("404", "无此接口：" + marked);
        }
        #endregion
    }
}
