/*
 * Forwards OpenGL resources to a garbage can chosen when the manager is built: one passed in
 * directly, the one held by a given context, or the one held by the current context. The setter
 * and the first two constructors reject a null can. CollectAsGarbage reports whether the resource
 * was actually accepted.
 */
using System;

namespace GLSharp
{
    /// <summary>
    /// OpenGLリソースのごみを管理するマネージャクラス
    /// </summary>
    public class GLResourceGarbageManager
    {
        private IGLResourceGarbageCan garbageCan;

        /// <summary>
        /// ゴミ箱
        /// </summary>
        public IGLResourceGarbageCan GarbageCan
        {
            get { return garbageCan; }
            set
            {
                // Only a non-null can is accepted here, so after this setter runs CollectAsGarbage
                // can rely on having a target.
                if (value == null)
                    throw new ArgumentNullException();
                garbageCan = value;
            }
        }

        /// <summary>
        /// コンテキストに設定されたごみ箱を使うインスタンスの初期化
        /// </summary>
        public GLResourceGarbageManager(RenderingContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            else if (context.ResourceGarbages == null)
                throw new ArgumentException("context.ResourceGarbages is null");
            else
                this.garbageCan = context.ResourceGarbages;
        }

        /// <summary>
        /// 指定されたごみ箱を使うインスタンスの初期化
        /// </summary>
        public GLResourceGarbageManager(IGLResourceGarbageCan garbageCan)
        {
            if (garbageCan == null)
                throw new ArgumentNullException("garbageCan");
            this.garbageCan = garbageCan;
        }

        /// <summary>
        /// 現在のコンテキストに設定されたごみ箱を使うインスタンスの初期化
        /// </summary>
        public GLResourceGarbageManager()
        {
            // This form needs an OpenGL context current on the calling thread; it takes that
            // context's ResourceGarbages as given, without the null check the RenderingContext
            // constructor makes.
            RenderingContext current = RenderingContext.GetCurrentContext();
            if (current == null)
                throw new InvalidOperationException("There is no OpenGL context.");
            this.garbageCan = current.ResourceGarbages;
        }

        /// <summary>
        /// OpenGL コンテキスト上で作られたリソースオブジェクトを、
        /// ごみ箱に登録して一時的に保存する。 <para />
        /// OpenGLコンテキスト上で消さないと、
        /// メモリリークする。 <para />
        /// このメソッドを使用して OpenGL オブジェクトを保存しておくと、
        /// 使用済みのオブジェクトをあとで自動で削除することができる。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>ごみ箱が割り当てられていない場合や、ごみ箱に登録されなかった場合は false を返す。
        /// それ以外の場合は true。</returns>
        public bool CollectAsGarbage(IGLResource obj)
        {
            // The result is false when no can is held, or when the can refuses the item, for
            // example a GLResourceGarbageCan whose Enabled is false.
            if (garbageCan == null)
                return false;
            return garbageCan.Add(obj);
        }
    }

}
