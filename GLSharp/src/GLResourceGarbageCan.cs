/*
 * Gathers OpenGL resources for later disposal in a plain list, which the owner reads and empties
 * through Garbages. While Enabled is false, Add turns new items away.
 */
using System.Collections.Generic;

namespace GLSharp
{
    /// <summary>
    /// OpenGLリソースのごみ箱。
    /// ごみ箱に捨てられたごみは、レンダリング コンテキスト上でのデータ整理のときに破棄される。
    /// </summary>
    public class GLResourceGarbageCan : IGLResourceGarbageCan
    {
        private bool enabled = true;

        /// <summary>
        /// ごみ箱が有効かどうか。
        /// False の場合、新たに捨てられたごみは受け付けない。
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        List<IGLResource> garbages = new List<IGLResource>();

        public GLResourceGarbageCan()
        {
        }

        public System.Collections.Generic.ICollection<IGLResource> Garbages
        {
            get { return garbages; }
        }

        /// <summary>
        /// Returns false and stores nothing while disabled; otherwise the item is appended with no
        /// check, so the same resource given twice is listed twice.
        /// </summary>
        public bool Add(IGLResource garbage)
        {
            if (!enabled)
                return false;
            garbages.Add(garbage);
            return true;
        }

    }
}
