/*
 * Drives the SDK's RemoteCaller against the StandIn gateway and checks the replies it hands to a
 * Listener. The calls cover sign-in, scan and QR payments, searches, cancels, returns, reversals,
 * settlement, coupons and user management, then error replies and checks on the raw HTTP and TCP
 * traffic. StandIn.signedIn fills PosPCaller's static state (user, MAC key, trace, channel map),
 * which later requests use. Each call is followed by l.next() to take its reply, and ok() fails
 * the test with the response text unless success is SUCCESS. Amounts are strings of cents, so
 * "1250" lists as "12.50".
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;
using Xunit;

namespace Tests
{
    public class GatewayTests
    {
        /// <summary>
        /// xUnit creates a fresh instance for each test, so every test gets its own Listener and no
        /// replies left over from another test.
        /// </summary>
        readonly Listener l = new Listener();
        /// <summary>
        /// The yyyy-MM-dd form that the bill list takes for its start and end dates.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");

        JObject ok(Reply r)
        {
            // The raw response is the failure message, so the gateway's error text appears in a
            // failed test.
            Assert.True(r.success == PosPCaller.SUCCESS, r.response);
            return JObject.Parse(r.response);
        }

        JObject bills(RemoteCaller c)
        {
            // Asks for today's bills of the signed-in point and POS, joined with ';', page 1 with
            // up to 50 rows.
            c.getRealTimeTransAndCouponList(l, "3", PosPCaller.mStrPointId + ";" + PosPCaller.mStrPosId, Today, Today, 1, 50);
            return ok(l.next());
        }

        [Fact]
        public void SignsInBothWays()
        {
            RemoteCaller c = StandIn.signedIn(l);
            Assert.Equal(72, PosPCaller.mUser.getMenu().Length);
            Assert.Equal("示范门店", PosPCaller.mUser.getShopNamePos());
            Assert.Equal("微信", PosPCaller.mMapChannel["0"]);
            Assert.Equal(32, PosPCaller.mStrMacKey.Length);

            c.logout();
            // After logout, the caller signs in again as terminal 10000002 by merchant and
            // terminal id. The permissions that follow allow scan payments but not coupon codes.
            c.signInPos(l, "898310000000001", "10000002");
            Reply r = l.next();
            Assert.Equal(RemoteCaller.TRANS_ID_SIGN_IN_POS, r.command);
            Assert.StartsWith("000", ok(r)["userMenu"].ToString());
            Assert.False(PosPCaller.getTransTypeById(TransType.COUPON_CODE).mBoolPermitted);
            Assert.True(PosPCaller.getTransTypeById(TransType.PAY_ALL_SCAN).mBoolPermitted);
        }

        [Fact]
        public void ScanPaymentIsFoundListedAndCancelled()
        {
            RemoteCaller c = StandIn.signedIn(l);
            c.payScan(l, TransType.PAY_ALL_SCAN, PosPCaller.TRANS_ID_PAY_ALL_SCAN, "134567890123456789", "1250");
            JObject pay = ok(l.next());
            // Rebuilds a Transaction from the pay reply's TLV list. Its amount stays in cents:
            // 1250.
            Transaction t = Transaction.getBaseTransaction(PosPCaller.getTransTypeById(TransType.PAY_ALL_SCAN), TlvUtil.getTlvList(pay.ToString()));
            Assert.Equal(1250, t.getTransAmount());
            Assert.Equal("微信", pay["transReal"].ToString());

            // Searches by the merchant bill number. Result "00" marks a paid bill, unlike the "Z1"
            // an unpaid QR bill gives.
            c.paySearch(l, TransType.PAY_ALL_SEARCH, PosPCaller.TRANS_ID_PAY_ALL_SEARCH, pay["shopBillNumber"].ToString(), "0");
            JObject found = ok(l.next());
            Assert.Equal("00", found["resultCode"].ToString());
            Assert.Equal("1250", found["realAmount"].ToString());

            // The list reports the same bill by orderNo, with the amount written in whole units:
            // 1250 cents becomes "12.50".
            JObject row = (JObject)bills(c)["dayTicketList"].First(x => x["orderNo"].ToString() == pay["shopBillNumber"].ToString());
            Assert.Equal("12.50", row["totalFee"].ToString());
            c.payDianpingConfirm(l, pay["shopBillNumber"].ToString());
            // Confirming by bill number returns the payment's own reference number.
            Assert.Equal(pay["referNumber"].ToString(), ok(l.next())["referNumber"].ToString());
            c.getTransAndCouponInfo(l, row["rowId"].ToString());
            JObject detail = ok(l.next());
            Assert.Equal(pay["referNumber"].ToString(), detail["refNum"].ToString());
            // getCancelTrans maps the stored transCode to the transaction id the cancel must use,
            // here the scan-pay id.
            Assert.Equal(PosPCaller.TRANS_ID_PAY_ALL_SCAN.ToString(), PosPCaller.getCancelTrans(detail["transCode"].ToString()));

            // The cancel carries the original amount, trace and reference, and the reply echoes
            // that reference as oldReferNumber.
            c.cancelDeal(l, "1250", detail["traceNo"].ToString(), detail["refNum"].ToString(), PosPCaller.getCancelTrans(detail["transCode"].ToString()), detail["orderNo"].ToString(), "", "");
            Reply cancel = l.next();
            Assert.Equal(PosPCaller.TRANS_ID_CANCEL_DEAL, cancel.command);
            Assert.Equal(detail["refNum"].ToString(), ok(cancel)["oldReferNumber"].ToString());
            // A second cancel with the same trace and reference is refused with error 12.
            c.cancelDeal(l, "1250", detail["traceNo"].ToString(), detail["refNum"].ToString(), "100091", "", "", "");
            Assert.Contains("12: 原交易已撤销", l.next().response);
        }

        [Fact]
        public void BillPaymentWaitsUntilTheQrIsPaid()
        {
            RemoteCaller c = StandIn.signedIn(l);
            // Creates an 800-cent QR bill. Searching it gives "Z1" until the QR is paid.
            c.payBill(l, TransType.PAY_ALL_BILL, PosPCaller.TRANS_ID_PAY_ALL_BILL, "800");
            JObject bill = ok(l.next());
            string no = bill["shopBillNumber"].ToString();
            c.paySearch(l, TransType.PAY_ALL_SEARCH, PosPCaller.TRANS_ID_PAY_ALL_SEARCH, no, "0");
            Assert.Equal("Z1", ok(l.next())["resultCode"].ToString());
            new WebClient().DownloadString(bill["qrData"].ToString());
            c.paySearch(l, TransType.PAY_ALL_SEARCH, PosPCaller.TRANS_ID_PAY_ALL_SEARCH, no, "0");
            Assert.Equal("00", ok(l.next())["resultCode"].ToString());
        }

        [Fact]
        public void ReturnsReversesAndSettles()
        {
            RemoteCaller c = StandIn.signedIn(l);
            // Settling first clears whatever earlier tests left, so the later settleData counts
            // only this test's transactions.
            c.settle(l);
            ok(l.next());
            c.payScan(l, TransType.PAY_ALL_SCAN, PosPCaller.TRANS_ID_PAY_ALL_SCAN, "284567890123456789", "3000");
            JObject pay = ok(l.next());
            // Returns 1000 of the 3000 payment by its reference and date.
            c.returnDeal(l, "1000", pay["referNumber"].ToString(), pay["transDate"].ToString());
            Assert.Equal("1000", ok(l.next())["transAmount"].ToString());
            // With 1000 already returned, only 2000 is left. So 2500 is refused with error 13,
            // while exactly 2000 goes through.
            c.payReturn(l, TransType.PAY_ALL_RETURN, PosPCaller.TRANS_ID_PAY_ALL_RETURN, pay["shopBillNumber"].ToString(), "2500");
            Assert.Contains("13: 退款金额无效", l.next().response);
            c.payReturn(l, TransType.PAY_ALL_RETURN, PosPCaller.TRANS_ID_PAY_ALL_RETURN, pay["shopBillNumber"].ToString(), "2000");
            Assert.Equal("2000", ok(l.next())["transAmount"].ToString());

            c.payScan(l, TransType.PAY_ALL_SCAN, PosPCaller.TRANS_ID_PAY_ALL_SCAN, "134567890123456789", "700");
            JObject second = ok(l.next());
            Listener other = new Listener();
            // Reverses the second payment by its trace number. The reply is sent only to the other
            // listener, as the empty poll on l then shows.
            c.reverseDeal(other, "", "700", second["traceNumber"].ToString(), "100091");
            Assert.Equal(second["traceNumber"].ToString(), ok(other.next())["oldTraceNumber"].ToString());
            Assert.Null(l.poll());
            // The reversed bill stays in today's list and is marked with the reversed state.
            Assert.Contains(bills(c)["dayTicketList"], x => x["orderNo"].ToString() == second["shopBillNumber"].ToString() && x["transStateDesc"].ToString() == "已冲正");

            c.settle(l);
            Assert.Equal("5;0", ok(l.next())["settleData"].ToString());
            // Sums cover the start of today up to one minute from now, in yyyyMMddHHmmss, so the
            // transactions just made fall inside.
            c.getRealTimeTransSum(l, "3", PosPCaller.mStrPointId + ";" + PosPCaller.mStrPosId, DateTime.Today.ToString("yyyyMMddHHmmss"), DateTime.Now.AddMinutes(1).ToString("yyyyMMddHHmmss"));
            JToken sums = ok(l.next())["dayTicketList"];
            Assert.Contains(sums, x => x["transName"].ToString() == "退货");
            Assert.Contains(sums, x => x["transName"].ToString() == "冲正");
        }

        [Fact]
        public void CouponsAreSearchedAndChecked()
        {
            RemoteCaller c = StandIn.signedIn(l);
            // A phone search for a 5000-cent order returns two coupons, one of which needs a
            // password.
            c.couponMobileSearch(l, "13900000001", "5000");
            JObject list = ok(l.next());
            Assert.Equal("2", list["couponCount"].ToString());
            JToken withPassword = list["couponArray"].First(x => x["needVerify"].ToString() == "1");
            Assert.Equal("500", withPassword["price"].ToString());
            c.couponMobileCheck(l, "13900000001", withPassword["code"].ToString(), "5000", true, "1234");
            Assert.Contains("55: 密码错误", l.next().response);
            // With the right password the 500 coupon leaves 4500 of the 5000 to pay. Once checked,
            // the coupon can no longer be found by its code.
            c.couponMobileCheck(l, "13900000001", withPassword["code"].ToString(), "5000", true, "8888");
            Assert.Equal("4500", ok(l.next())["finalAmount"].ToString());
            c.couponCodeSearch(l, withPassword["code"].ToString(), "5000");
            Assert.Contains("25: 无可用的券", l.next().response);
            c.couponBankSearch(l, "6222000000000001", "800");
            JToken left = ok(l.next())["couponArray"].Single();
            // The bank-card coupon is checked without a password and leaves 0 of the 800 to pay.
            c.couponCodeCheck(l, left["code"].ToString(), "800", false, "");
            Assert.Equal("0", ok(l.next())["finalAmount"].ToString());

            // Third-party coupons are searched and checked by their codes, and each check returns
            // its coupon's remark.
            c.couponMeituanSearch(l, "77000000001");
            Assert.Equal("2000", ok(l.next())["value"].ToString());
            c.couponMeituanCheck(l, "77000000001");
            Assert.Equal("美团双人套餐", ok(l.next())["remark"].ToString());
            c.couponDianpingSearch(l, "88000000001");
            ok(l.next());
            c.couponDianpingCheck(l, "88000000001", 1);
            Assert.Equal("点评代金券", ok(l.next())["remark"].ToString());
        }

        [Fact]
        public void UserCallsWork()
        {
            RemoteCaller c = StandIn.signedIn(l);
            c.findAllUser(l);
            Assert.Contains(ok(l.next())["userList"], u => u["username"].ToString() == "13800000002");
            string menu = PosPCaller.mUser.getMenu();
            // The new user's id from this reply is what modifyUser takes below.
            c.addUser(l, "13800000009", "新员工", "1", "654321", menu, "1", "10000001");
            string id = ok(l.next())["userid"].ToString();
            c.modifyUser(l, id, "新员工", "1", "", menu, "1");
            ok(l.next());
            // Changing account 1001 is refused with FAIL_199.
            c.modifyUser(l, "1001", "店长", "1", "", menu, "0");
            Assert.Equal(PosPCaller.FAIL_199, l.next().success);
            c.modifyPassword(l, "13800000009", "654321", "111111");
            ok(l.next());
            c.sendVerifyCode(l, "13800000009");
            ok(l.next());
            string code = StandIn.output().Split('\n').Last(x => x.StartsWith("验证码 13800000009")).Split(' ').Last().Trim();
            c.resetPasswordByMobile(l, "13800000009", "000000", "222222");
            Assert.Equal("验证码错误！", l.next().response);
            c.resetPasswordByMobile(l, "13800000009", code, "222222");
            ok(l.next());
            c.getRealTimeTransAndCouponList(l, "3", PosPCaller.mStrPointId + ";" + PosPCaller.mStrPosId, Today, Today, 1, 50);
            c.loginUser(l, "13800000009", "222222");
            Assert.Equal(RemoteCaller.TRANS_ID_LOGIN_USER, l.next().command);

            // After signing in as 13800000002, an edit that changes the first character of the new
            // user's menu is refused with FAIL_198.
            c.loginPos(l, "13800000002", "123456");
            ok(l.next());
            c.modifyUser(l, id, "新员工", "1", "", "1" + menu.Substring(1), "1");
            Assert.Equal(PosPCaller.FAIL_198, l.next().success);
        }

        [Fact]
        public void SignInAndPaymentErrorsReachTheListener()
        {
            RemoteCaller c = StandIn.caller();
            c.logout();
            // A payment without a listener must not throw, and the next call with a listener still
            // gets its own reply.
            c.payScan(null, TransType.PAY_ALL_SCAN, PosPCaller.TRANS_ID_PAY_ALL_SCAN, "134567890123456789", "100");
            c.payScan(l, TransType.PAY_ALL_SCAN, PosPCaller.TRANS_ID_PAY_ALL_SCAN, "134567890123456789", "100");
            Assert.Equal("请先登录！", l.next().response);
            // Each kind of bad account yields its own refusal: wrong password, disabled user, then
            // two distinct failure codes.
            c.loginPos(l, "13800000001", "wrong");
            Assert.Equal("用户名或密码错误！", l.next().response);
            c.loginPos(l, "13800000003", "123456");
            Assert.Equal("该用户为停用状态！", l.next().response);
            c.loginPos(l, "13800000004", "123456");
            Assert.Equal(PosPCaller.FAIL_997, l.next().success);
            c.loginPos(l, "13800000005", "123456");
            Assert.Equal(PosPCaller.FAIL_996, l.next().success);

            StandIn.signedIn(l);
            // An empty amount fails with error 13 before any payment is made.
            c.payScan(l, TransType.PAY_ALL_SCAN, PosPCaller.TRANS_ID_PAY_ALL_SCAN, "134567890123456789", "");
            Reply r = l.next();
            Assert.Equal(PosPCaller.FAIL, r.success);
            Assert.Equal("13: 交易金额无效", r.response);
            c.paySearch(l, TransType.PAY_ALL_SEARCH, PosPCaller.TRANS_ID_PAY_ALL_SEARCH, "000000000000", "0");
            Assert.Equal("25: 原交易不存在", l.next().response);
            // Swaps in another MAC key so the gateway rejects the request's MAC. The key is
            // static, so it is put back for later tests.
            string key = PosPCaller.mStrMacKey;
            PosPCaller.mStrMacKey = "00112233445566778899AABBCCDDEEFF";
            c.paySearch(l, TransType.PAY_ALL_SEARCH, PosPCaller.TRANS_ID_PAY_ALL_SEARCH, "000000000000", "0");
            Assert.Equal("25: MAC校验错", l.next().response);
            PosPCaller.mStrMacKey = key;
        }

        [Fact]
        public void RequestsAndRepliesAreCheckedOnTheWire()
        {
            // The web request keeps its JSON whole and its password out of the address.
            HttpListener web = new HttpListener();
            // A local HttpListener on a free port takes the web request in place of the web server
            // whose address RemoteCaller gets first.
            web.Prefixes.Add("http://127.0.0.1:" + StandIn.freePort() + "/");
            web.Start();
            // The password holds a quote and a comma, so it only survives if the JSON is escaped.
            new RemoteCaller(web.Prefixes.First() + "api", "", "", "127.0.0.1", 1, "10001").loginUser(l, "13800000001", "se\"c,ret");
            HttpListenerContext web1 = web.GetContext();
            Assert.DoesNotContain("ret", web1.Request.Url.ToString());
            string form = new System.IO.StreamReader(web1.Request.InputStream).ReadToEnd();
            // The body is form-encoded. The value after the first '=' is unescaped and parsed back
            // to the same password.
            Assert.Equal("se\"c,ret", JObject.Parse(Uri.UnescapeDataString(form.Substring(form.IndexOf('=') + 1)))["passWord"].ToString());
            web1.Response.Close();
            web.Stop();
            // Takes the login reply, which ended with the empty response.
            l.next();

            StandIn.signedIn(l);
            // Port 0 lets the OS pick a free port, which is then read back from LocalEndpoint.
            TcpListener gateway = new TcpListener(IPAddress.Loopback, 0);
            gateway.Start();
            RemoteCaller c = new RemoteCaller(StandIn.WebServer, "", "", "127.0.0.1", ((IPEndPoint)gateway.LocalEndpoint).Port, "10001");
            // A reply to a payment given up on, coming after the search began, is not the search's.
            c.payScan(l, TransType.PAY_ALL_SCAN, PosPCaller.TRANS_ID_PAY_ALL_SCAN, "134567890123456789", "100");
            // The payment's connection is accepted but never answered. The search then opens a
            // second connection.
            TcpClient late = gateway.AcceptTcpClient();
            c.paySearch(l, TransType.PAY_ALL_SEARCH, PosPCaller.TRANS_ID_PAY_ALL_SEARCH, "000000000000", "0");
            using (TcpClient client = gateway.AcceptTcpClient())
            {
                late.Close();
                // The pause lets the caller notice the closed payment connection before the
                // search's reply is written.
                System.Threading.Thread.Sleep(500);
                byte[] request = new byte[4096];
                int n = client.GetStream().Read(request, 0, request.Length);
                List<Tlv> reply = new List<Tlv>();
                // Each pair is a tag and its value, with the value's length as the TLV length. The
                // trace is the caller's current one padded to six digits, so 42 becomes "000042".
                foreach (string[] t in new[] { new[] { "1", "110092" }, new[] { "4", PosPCaller.mIntTrace.ToString("D6") }, new[] { "25", "00" }, new[] { "99", "12345678" } })
                    reply.Add(new Tlv(int.Parse(t[0]), t[1].Length, t[1], null));
                // packRequest gives a hex string, which is turned back into the raw bytes sent.
                byte[] data = ByteUtil.getHexByte(TlvUtil.packRequest(reply));
                client.GetStream().Write(data, 0, data.Length);
            }
            gateway.Stop();
            // The hand-built reply fails the caller's MAC check and reaches l as this error.
            Assert.Equal("Mac校验错误！", l.next().response);
        }
    }
}
