/*
 * Holds the OpenGL version, flags and profile to request when a rendering context is created, as a
 * serializable object that a property grid shows as four expandable properties. A new instance
 * asks for version 1.0. Clone copies all four values into a new instance, and ToString renders
 * them as three lines of text.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Platform;
using OpenTK.Platform.Windows;

using wgl = OpenTK.Platform.Windows.Wgl;
using win32 = OpenTK.Platform.Windows.User32;

namespace GLSharp
{
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ContextAttribs
    {
        /// <summary>
        /// These start at 1 and 0 so the parameterless constructor gives version 1.0; the
        /// DefaultValue attributes on VersionMajor and VersionMinor use the same numbers, so the
        /// designer treats 1.0 as unchanged.
        /// </summary>
        int major = 1;
        int minor = 0;
        wgl.ContextAttribFlag flags;
        wgl.ContextAttribProfileMask profiles;

        #region プロパティ

        [Category("Version")]
        [DefaultValue(1)]
        [Description("バージョンのメジャー番号")]
        public int VersionMajor
        {
            get { return major; }
            set { major = value; }
        }

        [Category("Version")]
        [DefaultValue(0)]
        [Description("バージョンのマイナー番号")]
        public int VersionMinor
        {
            get { return minor; }
            set { minor = value; }
        }

        [Category("Attributes")]
        [DefaultValue(wgl.ContextAttribFlag.None)]
        [Description(
@"コンテキストの属性をあらわすフラグ。
None（指定無し）、Debug（デバッグ）、ForwardCompatible（前方互換）など。
実行環境でサポートされていない場合は無視される。"
)]
        public wgl.ContextAttribFlag Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        [Category("Attributes")]
        [DefaultValue(wgl.ContextAttribProfileMask.Default)]
        [Description(
@"コンテキストのプロファイル。
Default（指定無し）、CoreProfile（前方互換）、CompatibilityProfile（後方互換）のいずれか。
実行環境でサポートされていない場合は無視される。")]
        public wgl.ContextAttribProfileMask Profiles
        {
            get { return profiles; }
            set { profiles = value; }
        }

        #endregion

        /// <summary>
        /// バージョンを1.0として、デフォルトのインスタンスを初期化します。
        /// </summary>
        public ContextAttribs() { }

        public ContextAttribs(int versionMajor, int versionMinor)
        {
            this.major = versionMajor;
            this.minor = versionMinor;
        }

        public ContextAttribs(int versionMajor, int versionMinor,
            wgl.ContextAttribFlag flags, wgl.ContextAttribProfileMask profiles)
        {
            major = versionMajor;
            minor = versionMinor;
            this.flags = flags;
            this.profiles = profiles;
        }

        /// <summary>
        /// All four fields are value types, so the copy shares no state with the original and
        /// changing one never alters the other.
        /// </summary>
        public ContextAttribs Clone()
        {
            return new ContextAttribs(major, minor, flags, profiles);
        }

        /// <summary>
        /// For version 3.3 this gives "Version 3.3", then "Profile = ..." and "Flags = ..." on
        /// their own CRLF-separated lines; GLSControlManager.OnPaintDesignMode pads its layout to
        /// match these three lines.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Version {0}.{1}\r\nProfile = {2}\r\nFlags = {3}", 
                VersionMajor.ToString(), VersionMinor.ToString(),
                Profiles.ToString(), Flags.ToString());
        }
    }

}
