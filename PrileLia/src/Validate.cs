/*
 * Keeps per-machine settings in the registry common section: integration flags stored as "1" or
 * "0", plus an encrypted hotel token. A token is valid when it decrypts to text beginning with
 * JTEENS, and the hotel code is whatever follows those six characters. CheckBasicMessage prompts
 * for a token when no valid one is stored and saves it after checking it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.VisualBasic;

namespace PrileLia
{
    public static class Validate
    {
        private const string DefaultString = "dfasdfasdgfdsafsdaffwskl.;;ddsdfgtdsse";

        public static bool IsHotelToken(string token = DefaultString)
        {
            // The sentinel default means no argument was passed, so the stored token is checked
            // instead.
            if (DefaultString == token)
            {
                token = Config.RegConfig.ReadValue("common", "hotel");
            }

            if (string.IsNullOrWhiteSpace(token))
            {
                return false;
            }

            try
            {
                var decryptToken = EncryptUtil.AesDecrypt(token);
                // Decryption failures such as bad Base64 are caught, so any malformed token simply
                // counts as invalid.
                return decryptToken != null && decryptToken.StartsWith("JTEENS");
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return false;
            }
        }

        public static bool GetOtaEnable()
        {
            return "1" == Config.RegConfig.ReadValue("common", "ota");
        }

        public static bool GetKeKongEnable()
        {
            return "1" == Config.RegConfig.ReadValue("common", "kekong");
        }

        public static void SetKeKongEnable(bool b)
        {
            Config.RegConfig.WriteValue("common", "kekong", b ? "1" : "0");
        }

        public static void SetOtaEnable(bool b)
        {
            Config.RegConfig.WriteValue("common", "ota", b ? "1" : "0");
        }

        public static bool GetPoliceEnable()
        {
            return "1" == Config.RegConfig.ReadValue("common", "police");
        }

        public static void SetPoliceEnable(bool b)
        {
            Config.RegConfig.WriteValue("common", "police", b ? "1" : "0");
        }

        public static string GetHotelCode()
        {
            var token = Config.RegConfig.ReadValue("common", "hotel");
            if (!IsHotelToken(token))
            {
                return null;
            }

            var decryptToken = EncryptUtil.AesDecrypt(token);
            // For example, a token that decrypts to JTEENS1234 yields the hotel code 1234.
            return decryptToken?.Substring(6);
        }

        public static bool CheckBasicMessage()
        {
            var token = Config.RegConfig.ReadValue("common", "hotel");
            if (IsHotelToken(token))
            {
                return true;
            }

            token = Interaction.InputBox("请输入酒店信息标识码(示例软件客服人员输入)", "酒店信息标识码");
            if (!IsHotelToken(token))
            {
                MessageBox.Show("酒店信息标识码 输入错误");
                return false;
            }

            // Validation ran on the untrimmed input; Base64 decoding ignores whitespace, so the
            // trimmed token decrypts to the same text.
            Config.RegConfig.WriteValue("common", "hotel", token.Trim());
            return true;
        }
    }
}
