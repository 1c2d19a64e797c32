/*
 * Turns a password into a fixed one-way SHA-256 hex string, so the same input always gives the
 * same text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Member.Common
{
    /// <summary>
    /// 会员密码加密（单向）
    /// </summary>
    public class PassCards
    {
        /// <summary>
        /// 返回密码的 SHA-256 散列（十六进制文本）
        /// </summary>
        public string EncryptString(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // A null password is hashed as an empty string, so it does not throw.
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                // BitConverter writes uppercase pairs joined by dashes. Removing the dashes leaves
                // 64 hex characters.
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}
