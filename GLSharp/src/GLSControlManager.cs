/*
 * Holds the state behind an OpenGL control: the Scene it draws, its RenderingContext, the
 * requested pixel format and context attributes, the swap interval and two joystick slots. Before
 * the window handle exists, these settings are only stored. OnHandleCreated then builds the
 * context, opens and captures the joysticks, and reattaches the scene so it learns its control.
 * Mouse, key, focus, drag and joystick events are passed to the scene whenever one is set, and
 * WndProc turns joystick window messages into those joystick events. DestroyContext tells the
 * scene first, then disposes the context.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Platform;
using OpenTK.Platform.Windows;

using wgl = OpenTK.Platform.Windows.Wgl;
using win32 = OpenTK.Platform.Windows.User32;
using KeyPressEventArgs = System.Windows.Forms.KeyPressEventArgs;

namespace GLSharp
{

    /// <summary>
    /// GLSControlを管理するクラス
    /// </summary>
    class GLSControlManager
    {
        #region フィールド

        /// <summary>
        /// Can be set before the handle exists; in that case the scene's RenderingGLSControl is not
        /// assigned until OnHandleCreated.
        /// </summary>
        Scene scene;
        RenderingContext context;

        /// <summary>
        /// レンダリングコンテキストの作成に使用する属性値
        /// </summary>
        GraphicsModeInfo initialFormat = new GraphicsModeInfo();

        /// <summary>
        /// レンダリングコンテキストの作成時に、InitialContextAttributesの値を使用するかどうか
        /// falseの場合はInitialContextAttributesの値は無視され、デフォルトのバージョンで、
        /// プロファイルを指定しないコンテキストが作成される。
        /// </summary>
        bool useContextAttribs;

        /// <summary>
        /// レンダリングコンテキストの作成に使用する属性値
        /// </summary>
        ContextAttribs initialContextAttrbs = new ContextAttribs();

        /// <summary>
        /// Keeps a SwapInterval value set while no context exists, so CreateOpenGLRenderingContext
        /// can apply it right after creation; once a context exists, it keeps the value read back
        /// from the context.
        /// </summary>
        int defaultSwapInterval;

        /// <summary>
        /// ジョイスティック0（ジョイスティック1）
        /// </summary>
        Joystic joy1;

        /// <summary>
        /// ジョイスティック1（ジョイスティック2）
        /// </summary>
        Joystic joy2;

        /// <summary>
        /// Device ids that FindJoystics uses to open the first and second joystick slots.
        /// </summary>
        uint joy1ID = win32.JOYSTICKID1;
        uint joy2ID = win32.JOYSTICKID2;

        /// <summary>
        /// Passed to Capture; changing JoysticPollingPeriod affects only later Capture calls, not
        /// devices already captured.
        /// </summary>
        int joysticPollingPeriod = 16;

        /// <summary>
        /// ジョイスティックからのメッセージ送信を有効にするかどうか
        /// </summary>
        bool joysticEventsEnabled;

        #endregion

        #region プロパティ

        public Scene RenderingScene
        {
            get { return scene; }
        }

        /// <summary>
        /// レンダリングシーンを変更します。
        /// </summary>
        public void SetRenderingScene(Scene scene, bool isHandleCreated, IGLSControl control)
        {
            if (this.scene != scene)
            {
                if (!isHandleCreated)
                    this.scene = scene;
                else
                {
                    if (this.scene != null)
                        this.scene.RenderingGLSControl = null;
                    this.scene = scene;
                    if (scene != null)
                        scene.RenderingGLSControl = control;
                }
            }
        }

        /// <summary>
        /// レンダリングコンテキスト
        /// </summary>
        public RenderingContext Context
        {
            get { return context; }
        }



        public GraphicsModeInfo InitialGraphicsFormat
        {
            get { return initialFormat; }
            set { initialFormat = value; }
        }

        public ContextAttribs InitialContextAttributes
        {
            get { return initialContextAttrbs; }
            set { initialContextAttrbs = value; }
        }

        /// <summary>
        /// コンテキストの作成時に、InitialContextAttributesの値を使用するかどうか。
        /// falseの場合はInitialContextAttributesの値は無視され、デフォルトのバージョンで、
        /// プロファイルを指定しないコンテキストが作成される。
        /// </summary>
        [Category("OpenGL")]
        [Browsable(true)]
        [Description(
@"レンダリングコンテキストを作成するときに、InitialContextAttributesプロパティの値を使用するかどうかの指定。
falseの場合はInitialContextAttributesプロパティの値は無視され、デフォルトのバージョンとプロファイルのコンテキストが作成される。")]
        public bool UseInitialContextAttributes
        {
            get { return useContextAttribs; }
            set { useContextAttribs = value; }
        }

        [Category("OpenGL")]
        [Browsable(true)]
        [Description("垂直同期が利用可能かどうかを表します。falseの場合は垂直同期がサポートされておらず、SwapIntervalプロパティは使用できません。")]
        public bool SwapControlSupported
        {
            get { return context == null ? false : context.SwapControlSupported; }
        }

        [Category("OpenGL")]
        [Browsable(true)]
        [DefaultValue(0)]
        [Description("垂直同期のインターバル。SwapControlSupportedプロパティがfalseの場合は垂直同期がサポートされておらず、設定できません。")]
        public int SwapInterval
        {
            // Returns 0 while there is no context. After a set, the value is read back from the
            // context, so the stored default is what the context reports rather than what was
            // asked for.
            get { return context == null ? 0 : context.SwapInterval; }
            set
            {
                if (context == null)
                    defaultSwapInterval = value;
                else
                {
                    context.SwapInterval = value;
                    this.defaultSwapInterval = context.SwapInterval;
                }
            }
        }

        /// <summary>
        /// ジョイスティック1。
        /// </summary>
        [Browsable(false)]
        public Joystic Joystic1
        {
            get { return joy1; }
        }

        /// <summary>
        /// ジョイスティック2。
        /// </summary>
        [Browsable(false)]
        public Joystic Joystic2
        {
            get { return joy2; }
        }


        [Category("Joystic")]
        [Browsable(true)]
        [DefaultValue(16)]
        [Description("ジョイスティックのポーリング周期（状態をチェックする時間間隔）を設定します。")]
        public int JoysticPollingPeriod
        {
            get { return joysticPollingPeriod; }
            set
            {
                joysticPollingPeriod = value;
            }
        }

        [Category("Joystic")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("ジョイスティックイベントを発生させるかどうかを表します")]
        public bool JoysticEventsEnabled
        {
            get { return joysticEventsEnabled; }
            // This only stores the flag and does not capture or release at once; CaptureJoystics
            // checks it at handle creation, and WndProc checks it for every message.
            set
            {
                if (value == joysticEventsEnabled)
                    return;
                else
                    joysticEventsEnabled = value;
            }
        }

        #endregion

        public GLSControlManager()
        {
        }

        #region ジョイスティック

        /// <summary>
        /// Returns early and keeps the current slots when no devices are supported. With reset
        /// true, each slot is reopened, and a device that was captured before is captured again
        /// with the current polling period. With reset false, only empty slots are filled. The
        /// error code from GetDevice is ignored, so a slot simply holds whatever GetDevice
        /// returned.
        /// </summary>
        public void FindJoystics(IntPtr handle, bool reset)
        {
            int numDevices = Joystic.NumSupportedDevices;
            if (numDevices <= 0)
                return;

            if (reset)
            {
                // The capture state is read before ReleaseCapture, so only a device that was
                // captured before gets captured again after it is reopened.
                bool captured = false;
                if (joy1 != null)
                {
                    captured = joy1.Captured;
                    joy1.ReleaseCapture();
                }
                win32.MmError result;
                joy1 = Joystic.GetDevice(joy1ID, out result);
                if (captured && joy1 != null)
                    joy1.Capture(handle, joysticPollingPeriod);
            }
            else
            {
                if (joy1 == null)
                {
                    win32.MmError result;
                    joy1 = Joystic.GetDevice(joy1ID, out result);
                }
            }

            if (reset)
            {
                bool captured = false;
                if (joy2 != null)
                {
                    captured = joy2.Captured;
                    joy2.ReleaseCapture();
                }
                win32.MmError result;
                joy2 = Joystic.GetDevice(joy2ID, out result);
                if (captured && joy2 != null)
                    joy2.Capture(handle, joysticPollingPeriod);
            }
            else
            {
                if (joy2 == null)
                {
                    win32.MmError result;
                    joy2 = Joystic.GetDevice(joy2ID, out result);
                }
            }
        }

        /// <summary>
        /// Nothing is captured unless joystick events are enabled; otherwise both present devices
        /// report to the given window with the current polling period.
        /// </summary>
        public void CaptureJoystics(IntPtr handle)
        {
            if (!joysticEventsEnabled)
                return;
            if (joy1 != null)
            {
                joy1.Capture(handle, joysticPollingPeriod);
            }
            if (joy2 != null)
            {
                joy2.Capture(handle, joysticPollingPeriod);
            }
        }

        public void ReleaseJoysticsCapture()
        {
            if (joy1 != null)
            {
                joy1.ReleaseCapture();
            }
            if (joy2 != null)
            {
                joy2.ReleaseCapture();
            }
        }

        public void GetJoysticsState()
        {
            if (joy1 != null)
            {
                joy1.GetState();
            }
            if (joy2 != null)
            {
                joy2.GetState();
            }
        }

        /// <summary>
        /// ウィンドウプロシージャ
        /// </summary>
        public virtual void WndProc(ref Message m)
        {
            if (!joysticEventsEnabled)
                return;

            // The message number is read as a joystick message; any number that matches no case
            // falls through to default and is ignored.
            win32.JoysticEventMessage joyMsg = (win32.JoysticEventMessage)m.Msg;
            switch (joyMsg)
            {
                // Each case calls GetState before building the event args, so the handlers see the
                // device state as of this message; Joy1 messages read joy1 and Joy2 messages read
                // joy2.
                case win32.JoysticEventMessage.Joy1Move:
                    joy1.GetState();
                    OnJoysticXYMoved(new JoysticEventArgs(joy1.State));
                    break;
                case win32.JoysticEventMessage.Joy1ZMove:
                    joy1.GetState();
                    OnJoysticZMoved(new JoysticEventArgs(joy1.State));
                    break;
                case win32.JoysticEventMessage.Joy1ButtonDown:
                    joy1.GetState();
                    OnJoysticButtonDown(new JoysticEventArgs(joy1.State));
                    break;
                case win32.JoysticEventMessage.Joy1ButtonUp:
                    joy1.GetState();
                    OnJoysticButtonUp(new JoysticEventArgs(joy1.State));
                    break;
                case win32.JoysticEventMessage.Joy2Move:
                    joy2.GetState();
                    OnJoysticXYMoved(new JoysticEventArgs(joy2.State));
                    break;
                case win32.JoysticEventMessage.Joy2ZMove:
                    joy2.GetState();
                    OnJoysticZMoved(new JoysticEventArgs(joy2.State));
                    break;
                case win32.JoysticEventMessage.Joy2ButtonDown:
                    joy2.GetState();
                    OnJoysticButtonDown(new JoysticEventArgs(joy2.State));
                    break;
                case win32.JoysticEventMessage.Joy2ButtonUp:
                    joy2.GetState();
                    OnJoysticButtonUp(new JoysticEventArgs(joy2.State));
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region イベント

        /// <summary>
        /// The order matters: the context must exist first, and the joysticks need the handle.
        /// this.scene is then cleared so that the inequality check in SetRenderingScene passes and
        /// the stored scene is attached to the control now that the handle exists.
        /// </summary>
        public virtual void OnHandleCreated(IGLSControl control, EventArgs e)
        {
            CreateOpenGLRenderingContext(control);
            FindJoystics(control.Handle, true);
            CaptureJoystics(control.Handle);

            if (scene != null)
            {
                Scene scene = this.scene;
                this.scene = null;
                SetRenderingScene(scene, true, control);
            }
        }

        /// <summary>
        /// 描画用OpenGLコンテキストを作成します。
        /// </summary>
        private void CreateOpenGLRenderingContext(IWin32Window control)
        {
            try
            {

                // Clamps the request to what the system reports as its maximum: each boolean
                // feature is ANDed, so a Stereo request becomes false when the maximum has none,
                // and Samples is capped, so 8 requested against a maximum of 4 becomes 4. This
                // changes initialFormat itself, so InitialGraphicsFormat shows the clamped values
                // afterwards.
                GraphicsModeInfo max = GraphicsModeInfo.GetMaxFormatParams();
                this.initialFormat.Stereo &= max.Stereo;
                this.initialFormat.SystemPalette &= max.SystemPalette;
                this.initialFormat.MultiSample &= max.MultiSample;

                if (this.initialFormat.Samples > max.Samples)
                    this.initialFormat.Samples = max.Samples;

                // When UseInitialContextAttributes is false, null is passed, so no version or
                // profile is requested.
                var attrbs = UseInitialContextAttributes ? this.initialContextAttrbs : null;
                this.context = new RenderingContext(control, this.initialFormat, attrbs, null);
            }
            catch (System.Exception ex)
            {
                // Any failure is rethrown as a general Exception that keeps the original as its
                // inner exception.
                throw new Exception("Creating OpneGL rendering context failed.", ex);
            }
            if (context != null)
            {
                // このタイミングで設定しないとcontextがnullのままなので作成してから設定する。
                context.SwapInterval = defaultSwapInterval;


                // Multisampling is turned on only when the created format has at least two
                // samples; 0 or 1 means there is none.
                if (context.GraphicsMode.Samples >= 2)
                {
                    // マルチサンプリングを有効にする
                    OpenTK.Graphics.OpenGL.GL.Enable(EnableCap.Multisample);
                }
            }
        }

        /// <summary>
        /// The scene is told first, while the context still exists. Afterwards context is null, so
        /// OnPaint draws nothing and SwapInterval reads 0.
        /// </summary>
        public virtual void DestroyContext()
        {
            if (scene != null)
                scene.OnPreRenderingContextDestruction(new EventArgs());
            if (this.context != null)
            {
                this.context.Dispose();
                this.context = null;
            }
        }

        /// <summary>
        /// A frame is drawn only when both a context and a scene exist.
        /// </summary>
        public virtual void OnPaint(PaintEventArgs e)
        {
            if (context != null && scene != null)
                scene.UpdateFrame();
        }

        /// <summary>
        /// デザインモード時の描画
        /// </summary>
        public virtual void OnPaintDesignMode(PaintEventArgs e, Font font)
        {
            // The requested settings are drawn at the left edge; the created context's settings,
            // when there is one, are drawn in a second column at x = 200.
            e.Graphics.Clear(Color.DarkBlue);
            Brush brush = new SolidBrush(Color.White);
            StringBuilder text = new StringBuilder();
            text.AppendLine("GLSControl (Design Mode)");
            text.AppendLine("OpeGL rendering context infomation");
            text.AppendLine("");
            text.AppendLine("-- Requested --");
            text.AppendLine("");
            text.AppendLine("[Context Attributes]");
            if (UseInitialContextAttributes)
            {
                text.AppendLine(InitialContextAttributes.ToString());
                text.AppendLine("");
            }
            else
            {
                // This is four lines in all, as many as the attributes' three-line ToString plus
                // the blank line in the other branch, so "[Pixel Format]" starts on the same row
                // either way.
                text.AppendLine("(not requested)");
                text.AppendLine("");
                text.AppendLine("");
                text.AppendLine("");
            }
            text.AppendLine("[Pixel Format]");
            text.Append(InitialGraphicsFormat.ToString());
            e.Graphics.DrawString(text.ToString(), font, brush, 0, 0);

            if (Context != null)
            {
                text.Remove(0, text.Length);
                // These three blank lines match the three heading lines of the first column, so
                // "-- Created --" lines up with "-- Requested --".
                text.AppendLine("");
                text.AppendLine("");
                text.AppendLine("");
                text.AppendLine("-- Created --");
                text.AppendLine("");
                text.AppendLine("[Context Attributes]");
                text.AppendLine(context.Attributes.ToString());
                text.AppendLine("");
                text.AppendLine("[Pixel Format]");
                text.Append(context.GraphicsMode.ToString());
                e.Graphics.DrawString(text.ToString(), font, brush, 200, 0.0f);
            }
            brush.Dispose();
        }

        internal void OnClientSizeChanged(EventArgs e)
        {
            if (scene == null)
                return;
            // The context is made current before the scene handles the resize, so its GL calls
            // reach this control's context; nothing happens without both a scene and a context.
            if (Context != null)
            {
                Context.MakeCurrent();
                RenderingScene.OnClientSizeChanged();
            }

        }

        /// <summary>
        /// This handler and the ones below pass the event to the scene only when one is set; events
        /// that come before a scene is assigned are dropped.
        /// </summary>
        public virtual void OnMouseClick(MouseEventArgs e)
        {
            if (scene != null)
                scene.OnMouseClick(e);
        }

        public virtual void OnMouseDoubleClick(MouseEventArgs e)
        {

            if (scene != null)
                scene.OnMouseDoubleClick(e);
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {

            if (scene != null)
                scene.OnMouseUp(e);
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
            if (scene != null)
                scene.OnMouseDown(e);
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
            if (scene != null)
                scene.OnMouseMove(e);
        }

        public virtual void OnMouseWheel(MouseEventArgs e)
        {
            if (scene != null)
                scene.OnMouseWheel(e);
        }

        public virtual void OnMouseEnter(EventArgs e)
        {
            if (scene != null)
                scene.OnMouseEnter(e);
        }

        public virtual void OnMouseLeave(EventArgs e)
        {
            if (scene != null)
                scene.OnMouseLeave(e);
        }

        public virtual void OnMouseHover(EventArgs e)
        {
            if (scene != null)
                scene.OnMouseHover(e);
        }

        public virtual void OnMouseCaptureChanged(EventArgs e)
        {
            if (scene != null)
                scene.OnMouseCaptureChanged(e);
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
            if (scene != null)
                scene.OnKeyDown(e);
        }

        public virtual void OnKeyUp(KeyEventArgs e)
        {
            if (scene != null)
                scene.OnKeyUp(e);
        }

        public virtual void OnKeyPress(KeyPressEventArgs e)
        {
            if (scene != null)
                scene.OnKeyPress(e);
        }

        public virtual void OnGotFocus(EventArgs e)
        {
            if (scene != null)
                scene.OnGotFocus(e);
        }

        public virtual void OnLostFocus(EventArgs e)
        {
            if (scene != null)
                scene.OnLostFocus(e);
        }

        public virtual void OnDragEnter(DragEventArgs drgevent)
        {
            if (scene != null)
                scene.OnDragEnter(drgevent);
        }

        public virtual void OnDragOver(DragEventArgs drgevent)
        {
            if (scene != null)
                scene.OnDragOver(drgevent);
        }

        public virtual void OnDragDrop(DragEventArgs drgevent)
        {
            if (scene != null)
                scene.OnDragDrop(drgevent);
        }

        public virtual void OnDragLeave(EventArgs e)
        {
            if (scene != null)
                scene.OnDragLeave(e);
        }

        /// <summary>
        /// The joystick handlers are reached from WndProc after it has refreshed the device state.
        /// </summary>
        public virtual void OnJoysticXYMoved(JoysticEventArgs e)
        {
            if (scene != null)
                scene.OnJoysticXYMoved(e);
        }

        public virtual void OnJoysticZMoved(JoysticEventArgs e)
        {
            if (scene != null)
                scene.OnJoysticZMoved(e);
        }

        public virtual void OnJoysticButtonDown(JoysticEventArgs e)
        {
            if (scene != null)
                scene.OnJoysticButtonDown(e);
        }

        public virtual void OnJoysticButtonUp(JoysticEventArgs e)
        {
            if (scene != null)
                scene.OnJoysticButtonUp(e);
        }


        #endregion

    }
}
