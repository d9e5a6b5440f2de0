/*
 * Provides string encryption helpers, a machine ID builder and key/value settings stored in an XML
 * file, plus list and record types for named classes and verbs. The two AES methods pair with each
 * other, as do the two Triple DES methods: text encrypted by one must be decrypted by its partner
 * with the same key and, for the AES pair, a sender whose text is the same. GetIniValue and
 * SetIniValue share one file layout: a root element, section elements under it, and child nodes
 * carrying key and value attributes. Failures inside the helpers' try blocks return an empty
 * string, the default or false rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security;
using System.Security.Cryptography;

using System.Xml;
using System.IO;


namespace GALVONOR.WP
{

    /// <summary>
    /// Groups static helpers only; the struct carries no instance state.
    /// </summary>
    public struct dfHelper
    {
        /// <summary>
        /// The key is the 16-byte MD5 of the key text's UTF-16 bytes, giving AES-128 in ECB mode
        /// with the provider's default PKCS7 padding. Example: plain "ab" with sender text "S" is 3
        /// characters, which is 6 UTF-16 bytes, padded to one 16-byte block and returned as 24
        /// Base64 characters.
        /// </summary>
        public static string PckString(string inStr, string strKey, Object sender)
        {
            // The sender text is appended to both the plain text and the key, so UnpString needs
            // an equal sender text to rebuild the key and cut the suffix. This runs before the
            // try, so a null sender throws instead of returning empty.
            inStr = inStr + sender.ToString();
            strKey = strKey + sender.ToString();

            try
            {

                AesCryptoServiceProvider des = new AesCryptoServiceProvider();

                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] MDString;
                string str = strKey;
                MDString = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(str));
                md5 = null;

                des.Key = MDString;
                des.Mode = CipherMode.ECB;
                byte[] md5_encode;

                md5_encode = System.Text.Encoding.Unicode.GetBytes(inStr);

                //执行加密操作！  
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(
             md5_encode, 0, md5_encode.Length));

            }
            catch (Exception e)
            {
                // A real result is never empty because padding always adds at least one block, so
                // an empty string marks failure.
                return "";
            }

        }

        /// <summary>
        /// 高级算法的解密方法
        /// </summary>
        public static string UnpString(string inStr, string strKey, Object sender)
        {
            // Only the key gets the sender suffix here; the plain text's suffix is removed after
            // decryption.
            strKey = strKey + sender.ToString();

            try
            {

                AesCryptoServiceProvider des = new AesCryptoServiceProvider();

                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] MDString;
                string str = strKey;
                MDString = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(str));
                md5 = null;


                des.Key = MDString;
                des.Mode = CipherMode.ECB;
                byte[] md5_encode;

                // Text that is not valid Base64 throws here and ends in the empty-string return.
                md5_encode = Convert.FromBase64String(inStr);

                //执行解密操作！  
                string outStr = System.Text.Encoding.Unicode.GetString(des.CreateDecryptor().TransformFinalBlock(
             md5_encode, 0, md5_encode.Length));
                des = null;
                // Strips the sender text that PckString appended; if the decrypted text is shorter
                // than that suffix, Substring throws and the method returns empty. A wrong key
                // usually fails the padding check in TransformFinalBlock and takes the same path.
                outStr = outStr.Substring(0, outStr.Length - (sender.ToString().Length));
                return outStr;

            }
            catch (Exception e)
            {
                return "";
            }


        }

        /// <summary>
        /// Uses the 16-byte MD5 of the key's ASCII bytes as a two-part Triple DES key in ECB mode
        /// with 8-byte blocks. Characters outside ASCII become '?' before encryption, so they do
        /// not round-trip. Example: "abc" is 3 bytes, padded to 8, giving 12 Base64 characters.
        /// </summary>
        public static string PckStringA(string inStr, string strKey)
        {
            try
            {

                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] MDString;
                string str = strKey;
                MDString = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(str));
                md5 = null;

                des.Key = MDString;
                des.Mode = CipherMode.ECB;
                byte[] md5_encode;

                md5_encode = System.Text.Encoding.ASCII.GetBytes(inStr);

                //执行加密操作！  
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(
             md5_encode, 0, md5_encode.Length));

            }
            catch (Exception e)
            {
                return "";
            }

        }

        /// <summary>
        /// 高级算法的解密方法
        /// </summary>
        public static string UnpStringA(string inStr, string strKey)
        {
            // Turns spaces back into '+', since Base64 text that passes through URL or form
            // decoding can arrive with '+' as a space. This runs before the try, so null input
            // throws.
            inStr = inStr.Replace(" ", "+");

            try
            {

                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] MDString;
                string str = strKey;
                MDString = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(str));
                md5 = null;


                des.Key = MDString;
                des.Mode = CipherMode.ECB;
                byte[] md5_encode;

                md5_encode = Convert.FromBase64String(inStr);

                //执行解密操作！  
                string outStr = System.Text.Encoding.ASCII.GetString(des.CreateDecryptor().TransformFinalBlock(
             md5_encode, 0, md5_encode.Length));
                des = null;
                return outStr;

            }
            catch (Exception e)
            {
                return "";
            }


        }

        /// <summary>
        /// Builds an ID only when inVer equals the literal checked below; any other version gets an
        /// empty string. The ID joins the Windows ProductId, the version text and the InstallDate
        /// value, then drops every '-' and '.'.
        /// </summary>
        public static string GetSystemID(string inVer)
        {

            try
            {

                if (inVer == "1.0.18")
                {
                    Microsoft.Win32.RegistryKey appKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                    // A missing registry key or InstallDate value causes a null dereference here,
                    // which ends in the empty-string return.
                    return ((string)appKey.GetValue("ProductId") + inVer + appKey.GetValue("InstallDate").ToString()).Replace("-", "").Replace(".", "");
                }
                else
                    return "";
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// 读取单条数据
        /// </summary>
        public static string GetIniValue(string inFileName, string inSection, string inKey, string inDefault, string inUnpString)
        {
            // Finds the first element under the root named inSection, then the first child whose
            // key attribute equals inKey, and returns its value attribute. Child element names are
            // not checked. A missing file, malformed XML, missing section or unmatched key returns
            // inDefault. A matched node with no value attribute also returns inDefault, because
            // the null dereference is caught.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                if (File.Exists(inFileName))
                {
                    doc.LoadXml(File.ReadAllText(inFileName));
                }
                else
                {
                    return inDefault;
                }

                XmlNode root = doc.DocumentElement;
                if (root == null)
                    return inDefault;


                // The indexer gives the first child element with this name, or null.
                XmlElement sectionNode = root[inSection];
                if (sectionNode == null)
                {
                    return  inDefault;
                }

                if (sectionNode.ChildNodes.Count <= 0)
                {
                    return inDefault;
                }

                foreach (XmlNode p in sectionNode.ChildNodes)
                {
                    if (p.Attributes["key"] != null)
                    {
                        if (p.Attributes["key"].Value == inKey)
                        {
                            return p.Attributes["value"].Value;
                        }
                    }
                }
                return inDefault; /*没找到需要的数据*/
            }
            catch (Exception e)
            {
                return inDefault;
            }
        }


        /// <summary>
        /// 写数据到XML文件
        /// </summary>
        public static bool SetIniValue(string inFileName, string inSection, string inKey, string inValue, string inPckString)
        {
            try
            {
                // Save is the last call, so the file is written only if every earlier step
                // succeeds.
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                if (File.Exists(inFileName))
                {
                    doc.Load(inFileName);
                }
                else
                {
                    doc.LoadXml("<root></root>");
                }

                XmlNode root = doc.DocumentElement;

                XmlElement sectionNode = root[inSection];
                if (sectionNode == null)  //没找到
                {
                    sectionNode = doc.CreateElement(inSection);
                    root.AppendChild(sectionNode);
                }

                XmlNode isetNode = null;
                // Takes the first child whose key matches; later duplicates are left as they are.
                foreach (XmlNode p in sectionNode.ChildNodes)
                {
                    if (p.Attributes["key"] != null)
                    {
                        if (p.Attributes["key"].Value == inKey)
                        {
                            isetNode = p; /*找到目录*/
                            break;
                        }
                    }
                }
                if (isetNode == null)  //没找到
                {
                    isetNode = doc.CreateElement("settings_node");
                    sectionNode.AppendChild(isetNode);

                    XmlAttribute att1 = doc.CreateAttribute("key");
                    att1.Value = inKey;
                    isetNode.Attributes.Append(att1);
                    XmlAttribute att2 = doc.CreateAttribute("value");
                    att2.Value = inValue;
                    isetNode.Attributes.Append(att2);
                }
                else
                {
                    // The key is rewritten with its same value. A node without a value attribute
                    // throws on the next line, so false is returned and the file is unchanged.
                    isetNode.Attributes["key"].Value = inKey;
                    isetNode.Attributes["value"].Value = inValue;
                }

                // Rewrites the whole document, creating the file if needed; a missing directory or
                // a locked file throws and returns false.
                doc.Save(inFileName);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }

        }


    }


    /// <summary>
    /// Adds nothing beyond List.
    /// </summary>
    public class dfItems : List<dfItem>
    {

    }

    public class dfItemForms : List<dfItemForm>
    {

    }

    /// <summary>
    /// Pairs display text with a class name and an assembly name; Enabled starts true and the
    /// constructor leaves it unchanged.
    /// </summary>
    public class dfNamedClass
    {
        public String TextDsp;
        public bool Enabled = true;

        public String ClassName;
        public String AssemblyName;

        public dfNamedClass(String inTextDsp, String inClassName, String inAssemblyName)
        {
            TextDsp = inTextDsp;
            AssemblyName = inAssemblyName;
            ClassName = inClassName;
        }

    }

    /// <summary>
    /// Holds display text, a visibility flag, an EventHandler and a dfFlagFunc, set through the
    /// constructor or directly on the public fields.
    /// </summary>
    public class dfVerb
    {
        public String TextDsp;
        public bool Visible;
        public System.EventHandler Handler;
        public dfFlagFunc FlagFunc;

        public dfVerb(String inTextDsp, System.EventHandler inEvent, bool inVisible, dfFlagFunc inFlagFunc)
        {
            TextDsp = inTextDsp;
            Visible = inVisible;
            Handler = inEvent;
            FlagFunc = inFlagFunc;
        }

    }


    public class dfVerbs : List<dfVerb>
    {

    }

    public class dfNamedClasses : List<dfNamedClass>
    {

    }

}
