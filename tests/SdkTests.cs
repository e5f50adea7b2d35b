/*
 * Checks the SDK's crypto, framing and printing helpers against results computed separately. Local
 * DES and Triple DES produce the expected MACs, wrapped keys and PIN blocks. Hand-built TLV
 * replies are fed to the response parser. Print jobs are judged by the bytes they add to a spool
 * file. The response test first sets static PosPCaller fields (MAC key, terminal and merchant
 * ids), because the request builder, the MAC helper and the parser all read them; the printing
 * test likewise sets PosPCaller.mUser, whose shop name then shows up on the slip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;
using SolveLia;
using Xunit;

namespace Tests
{
    public class SdkTests
    {
        const string Key = "0123456789ABCDEFFEDCBA9876543210";

        /// <summary>
        /// Triple DES in ECB mode with no padding, used to build expected values without going
        /// through MacUtil; data must be a whole number of 8-byte blocks or TransformFinalBlock
        /// throws, and ECB takes no IV, so null is passed.
        /// </summary>
        static byte[] des3(string key, byte[] data, bool encrypt)
        {
            TripleDES alg = TripleDES.Create();
            alg.Mode = CipherMode.ECB;
            alg.Padding = PaddingMode.None;
            byte[] k = ByteUtil.getHexByte(key);
            ICryptoTransform t = encrypt ? alg.CreateEncryptor(k, null) : alg.CreateDecryptor(k, null);
            return t.TransformFinalBlock(data, 0, data.Length);
        }

        [Fact]
        public void Mac919IsCbcMacFinishedWithTheRightHalf()
        {
            // With equal halves X9.19 is the plain DES CBC-MAC over the zero-padded data.
            byte[] data = Encoding.ASCII.GetBytes("7654321 Now is the time for 1");
            // CBC with a zero IV and zero padding pads the 29 data bytes to 32, so the MAC is the
            // last of four 8-byte cipher blocks.
            DES des = DES.Create();
            des.Padding = PaddingMode.Zeros;
            des.IV = new byte[8];
            des.Key = ByteUtil.getHexByte("0123456789ABCDEF");
            byte[] cbc = des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
            string single = ByteUtil.getHexStr(cbc, cbc.Length - 8, 8);
            Assert.Equal(single, MacUtil.Mac_919("0123456789ABCDEF0123456789ABCDEF", null, ByteUtil.getHexStr(data)));
            // Different key halves must change the result, which shows the 16-byte key is not
            // reduced to its left half.
            Assert.NotEqual(single, MacUtil.Mac_919(Key, null, ByteUtil.getHexStr(data)));
            Assert.Equal(16, MacUtil.Mac_919("", null, "00").Length);
        }

        [Fact]
        public void KeysAndPinBlockRoundTrip()
        {
            string kek = "1122334455667788AABBCCDDEEFF0011";
            string transport = "898310000000001F" + "1000000120261213";
            // The expected tag 91 is 20 bytes: the key-encryption key wrapped under the transport
            // key (the two ids joined into 32 hex characters), then the first 4 bytes of that
            // key's encryption of 8 zero bytes as a check value.
            byte[] tag91 = des3(transport, ByteUtil.getHexByte(kek), true).Concat(des3(kek, new byte[8], true).Take(4)).ToArray();
            Assert.Equal(kek, MacUtil.getKekCrypted(tag91, "898310000000001F", "1000000120261213"));
            // Flipping one bit in byte 19, the last check byte, must make the unwrap return null
            // rather than a wrong key.
            tag91[19] ^= 1;
            Assert.Null(MacUtil.getKekCrypted(tag91, "898310000000001F", "1000000120261213"));

            // The work key arrives as hex text, not raw bytes: 32 hex characters of ciphertext
            // under the key-encryption key, then 8 hex characters of check value.
            string work = ByteUtil.getHexStr(des3(kek, ByteUtil.getHexByte(Key), true)) + ByteUtil.getHexStr(des3(Key, new byte[8], true), 0, 4);
            Assert.Equal(Key, MacUtil.calKeyByKek(kek, Encoding.ASCII.GetBytes(work)));
            // Zeroing the check value must be refused.
            Assert.Null(MacUtil.calKeyByKek(kek, Encoding.ASCII.GetBytes(work.Substring(0, 32) + "00000000")));

            byte[] pin = MacUtil.encodePassword("8888", Key);
            Assert.Equal(8, pin.Length);
            // Decrypting gives 04 (the digit count), then 8888, then F fill up to 16 hex
            // characters.
            Assert.Equal("048888FFFFFFFFFF", ByteUtil.getHexStr(des3(Key, pin, false)));
        }

        [Fact]
        public void LoginPasswordIsKeptAsUserAndCipher()
        {
            // The stored form is the user name, a colon, then the cipher text; the password itself
            // contains a colon and must still come back whole.
            string stored = "13800000001:" + MacUtil.encryptLoginPassword("13800000001", "pass:word");
            Assert.DoesNotContain("pass", stored);
            Assert.Equal("pass:word", MacUtil.decryptLoginPassword(stored));
            // With no colon, or cipher text that does not decrypt, the result is an empty string
            // rather than an exception.
            Assert.Equal("", MacUtil.decryptLoginPassword("13800000001"));
            Assert.Equal("", MacUtil.decryptLoginPassword("13800000001:XYZ"));
            Assert.Equal("", MacUtil.decryptLoginPassword(""));
        }

        // A reply as the gateway frames it, for the request the SDK packed.
        static byte[] frame(List<Tlv> tlvs)
        {
            return ByteUtil.getHexByte(TlvUtil.packRequest(tlvs));
        }

        static List<Tlv> reply(List<Tlv> request, Action<List<Tlv>> change)
        {
            // Echoes the request without its MAC (tag 99) and turns processing code 100091 into
            // 110091, since a reply's code here is the request's plus 10000; tag 25 "00" is then
            // appended as the response code.
            List<Tlv> r = request.Where(t => t.getTag() != 99).Select(t => t.getTag() == 1 ? new Tlv(1, 6, "110091", null) : t).ToList();
            r.Add(new Tlv(25, 2, "00", null));
            change(r);
            // The MAC is computed after the change, over the final list, with the current
            // PosPCaller key; it is always the last entry, which the no-MAC case removes.
            r.Add(new Tlv(99, 8, "", TlvUtil.getMac(r, PosPCaller.mStrMacKey)));
            return r;
        }

        [Fact]
        public void ResponseRulesAreChecked()
        {
            PosPCaller.mStrMacKey = Key;
            PosPCaller.mStrPosId = "10000001";
            PosPCaller.mStrPointId = "898310000000001";
            List<Tlv> request = TlvUtil.createRequestBaseTlvList(100091);
            request.Add(new Tlv(29, 12, "100", null));
            request.Add(new Tlv(99, 8, "", TlvUtil.getMac(request, Key)));
            // The first 4 hex characters (2 bytes) are skipped, and the rest must start with a
            // fixed header.
            Assert.StartsWith("6000030000", ByteUtil.getHexStr(frame(request)).Substring(4));

            List<Tlv> ok = TlvUtil.buildResponseTlvList(100091, request, frame(reply(request, r => r[5] = new Tlv(5, 6, "B00001", null))));
            // Parsing a good reply stores its tag 5 batch number in the static
            // PosPCaller.mStrBatchNo.
            Assert.Equal("B00001", PosPCaller.mStrBatchNo);
            Assert.Equal("00", TlvUtil.getTlv(ok, 25).getValue());
            // A response code of Z1 with no message must pass without an exception; the test fails
            // if this call throws.
            TlvUtil.buildResponseTlvList(100091, request, frame(reply(request, r => r[7] = new Tlv(25, 2, "Z1", null))));

            // Each case replaces one entry by its index in the echoed list, so the cases depend on
            // the order in which createRequestBaseTlvList builds the request.
            var cases = new Dictionary<string, Action<List<Tlv>>>
            {
                { "返回处理码不符", r => r[0] = new Tlv(1, 6, "100091", null) },
                { "返回流水号不符", r => r[3] = new Tlv(4, 6, "999999", null) },
                { "返回终端号不符", r => r[5] = new Tlv(7, 8, "10000009", null) },
                { "返回商户号不符", r => r[6] = new Tlv(8, 15, "898310000000009", null) },
                { "05: 余额不足", r => { r[7] = new Tlv(25, 2, "05", null); r.Add(new Tlv(26, 8, "余额不足", null)); } },
            };
            foreach (var c in cases)
            {
                Exception e = Assert.ThrowsAny<Exception>(() => TlvUtil.buildResponseTlvList(100091, request, frame(reply(request, c.Value))));
                Assert.StartsWith(c.Key, e.Message);
            }
            List<Tlv> noMac = reply(request, r => { });
            noMac.RemoveAt(noMac.Count - 1);
            Assert.Equal("Mac校验错误！", Assert.ThrowsAny<Exception>(() => TlvUtil.buildResponseTlvList(100091, request, frame(noMac))).Message);
            byte[] signed = frame(reply(request, r => { }));
            // The reply was signed with the old key, so switching the key afterwards must make the
            // MAC check fail.
            PosPCaller.mStrMacKey = "FEDCBA98765432100123456789ABCDEF";
            Assert.Equal("Mac校验错误！", Assert.ThrowsAny<Exception>(() => TlvUtil.buildResponseTlvList(100091, request, signed)).Message);

            // A truncated reply to a request without MAC (key download) is an error, not a shorter list.
            List<Tlv> kek = TlvUtil.createRequestBaseTlvList(200004);
            // Only the first 40 bytes of a correctly coded key-download reply are kept.
            byte[] cut = frame(kek.Select(t => t.getTag() == 1 ? new Tlv(1, 6, "210004", null) : t).ToList()).Take(40).ToArray();
            Assert.StartsWith("PosP响应数据异常", Assert.ThrowsAny<Exception>(() => TlvUtil.buildResponseTlvList(200004, kek, cut)).Message);
        }

        [Fact]
        public void CatalogueCodesAreConsistent()
        {
            // One id stands for one operation, and every code is of the 1000xx/2000xx series.
            List<TransType> types = TransType.getListTransType();
            // Grouping by id must find exactly one distinct transaction code in each group.
            Assert.All(types.GroupBy(t => t.mIntId), g => Assert.Single(g.Select(t => t.mIntTransCode).Distinct()));
            // 0 is allowed alongside the six-digit codes; the name is the failure message.
            Assert.All(types, t => Assert.True(t.mIntTransCode == 0 || t.mIntTransCode >= 100000, t.mStrName));
            Assert.All(PosPCaller.TRANS_ARRAY_FOR_CANCEL, t => Assert.True(int.Parse(t[0]) >= 100000, t[2]));

            // The stated count may exceed the coupons sent.
            byte[] one = Encoding.ASCII.GetBytes("1210000").Concat(new byte[48]).ToArray();
            // The zero bytes after the count must not lower the couponCount that is reported.
            Assert.Contains("\"couponCount\": \"12\"", new AvailableCoupons(one).toJsonString());
        }

        // Each job is appended by the winspool stand-in to ReceiptPrinter.prn.
        public static byte[] printed(Action job)
        {
            // Every call appends to the same file, so only the bytes added after start belong to
            // this job.
            string file = Path.Combine(StandIn.SpoolDir, "ReceiptPrinter.prn");
            long start = File.Exists(file) ? new FileInfo(file).Length : 0;
            job();
            // Waits up to 100 × 100 ms = 10 s for the file to appear or grow, then 300 ms more so
            // a job written in several pieces can finish.
            for (int i = 0; i < 100 && (!File.Exists(file) || new FileInfo(file).Length == start); i++) Thread.Sleep(100);
            Thread.Sleep(300);
            return File.ReadAllBytes(file).Skip((int)start).ToArray();
        }

        static bool has(byte[] data, params byte[] part)
        {
            // Matches on hex strings, so a sequence of byte values can be checked without an index
            // search.
            return ByteUtil.getHexStr(data).Contains(ByteUtil.getHexStr(part));
        }

        static bool has(byte[] data, string text)
        {
            // Text is compared in GBK, the encoding the slip bytes are expected to carry.
            return has(data, Encoding.GetEncoding("GBK").GetBytes(text));
        }

        [Fact]
        public void PrintsReceiptsThroughWinspool()
        {
            Assert.Contains("ReceiptPrinter", PrinterSystemHelper.GetPrinterList());
            PrinterSystem printer = new PrinterSystem("ReceiptPrinter");
            // A logo is set so the test slip includes a bitmap, which the ESC * image command (1B
            // 2A 33) checks.
            printer.mBmpLogo = new System.Drawing.Bitmap(64, 24);
            byte[] test = printed(printer.printTest);
            // ESC/POS commands: ESC @ initialises, and ESC a 1 and ESC a 2 centre and right-align.
            Assert.True(has(test, 0x1b, 0x40) && has(test, "打印测试") && has(test, 0x1b, 0x61, 1) && has(test, 0x1b, 0x61, 2));
            // GS ! 0x11 doubles width and height, ESC M 1 picks font B, and ESC * 33 prints a
            // 24-dot double-density image.
            Assert.True(has(test, 0x1d, 0x21, 0x11) && has(test, 0x1b, 0x4d, 1) && has(test, 0x1b, 0x2a, 33));

            PosPCaller.mUser = new User("13800000001");
            PosPCaller.mUser.setShopNamePos("示范门店");
            PosPCaller.mUser.setPointId("898310000000001");
            PosPCaller.mUser.setPosId("10000001");
            Transaction t = new Transaction(TransType.getListTransType().First(x => x.mIntId == TransType.PAY_ALL_SCAN));
            // The amount is in cents: 1234 must print as 12.34.
            t.setTransAmount(1234);
            t.setPayBill("20261213000001");
            t.setTransDate("20261213");
            t.setTransTime("101010");
            // Two copies give a customer stub and a merchant stub on the same slip.
            printer.printBillCount = 2;
            byte[] bill = printed(() => printer.printRunnable(t, false));
            Assert.True(has(bill, "客户存根") && has(bill, "商户存根") && has(bill, "示范门店") && has(bill, "20261213000001") && has(bill, "12.34"));

            Settle s = new Settle("3;2026-12-13 08:00:00;2026-12-13 18:00:00;2;30.00");
            var d = new Collection<SettleData> { new SettleData { transName = "微信主扫", count = "2", total = "30.00" } };
            byte[] settle = printed(() => printer.printSettleRunnable(s, d, false, "交班轧账"));
            Assert.True(has(settle, "交班轧账单") && has(settle, "微信主扫") && has(settle, "30.00"));

            // Jobs asked for while one prints each keep their own slip.
            Transaction t2 = new Transaction(t.getTransType());
            t2.setPayBill("20261213000002");
            t2.setTransDate("20261213");
            t2.setTransTime("101011");
            // Three jobs are started back to back in one capture; all three slips must appear,
            // none lost or merged.
            byte[] queued = printed(() => { printer.printRunnable(t, false); printer.printRunnable(t2, false); printer.printSettleRunnable(s, d, false, "交班轧账"); });
            Assert.True(has(queued, "20261213000001") && has(queued, "20261213000002") && has(queued, "交班轧账单"));
        }
    }
}
