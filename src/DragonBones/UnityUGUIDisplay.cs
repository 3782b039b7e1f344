/*
 * A UGUI Graphic that draws a mesh supplied from outside through sharedMesh instead of building
 * its own geometry, with an optional texture that overrides the material's.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DragonBones
{
    /// <summary>
    /// - UGUI 中用于绘制 DragonBones 网格的显示对象。
    /// - 该对象实现了 UGUI 系统中的 Graphic，使之能正确的获取到材质/贴图等。
    /// - 通过 UGUIDisplay.texture 来指定绘制使用的贴图。
    /// </summary>
    [DisallowMultipleComponent, ExecuteInEditMode, RequireComponent(typeof(CanvasRenderer), typeof(RectTransform))]
    public class UnityUGUIDisplay : MaskableGraphic
    {
        /// <summary>
        /// <para-zh-cn>
        /// 渲染网格用。来自插件的内部使用。
        /// </para-zh-cn>
        /// </summary>
        [HideInInspector]
        public Mesh sharedMesh;

        Texture _texture;
        /// <summary>
        /// 获取贴图。
        /// </summary>
        public override Texture mainTexture
        {
            get
            {
                // With no texture assigned, the material's own texture is used.
                return this._texture == null ? this.material.mainTexture : this._texture;
            }
        }
        /// <summary>
        /// 贴图。
        /// </summary>
        public Texture texture
        {
            get
            {
                return this._texture;
            }
            set
            {
                // Assigning the same texture again skips SetMaterialDirty, so no material rebuild
                // is queued.
                if (this._texture == value)
                {
                    return;
                }

                this._texture = value;
                this.SetMaterialDirty();
            }
        }

        /// <summary>
        /// 清除 Mesh。
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Leaving the helper empty keeps Graphic from generating its usual quad; the visible
            // geometry is only sharedMesh.
            vh.Clear();
        }
        /// <summary>
        /// 绘制更新时，设置绘制 Mesh。
        /// </summary>
        public override void Rebuild(CanvasUpdate update)
        {
            base.Rebuild(update);

            // A culled renderer gets no mesh this pass.
            if (this.canvasRenderer.cull)
            {
                return;
            }

            if (update == CanvasUpdate.PreRender)
            {
                this.canvasRenderer.SetMesh(this.sharedMesh);
            }
        }
        /// <summary>
        /// 更新时，设置绘制 Mesh。
        /// </summary>
        void Update()
        {
            // Setting the mesh every frame as well keeps the renderer showing sharedMesh even when
            // no canvas rebuild happens.
            this.canvasRenderer.SetMesh(this.sharedMesh);
        }
    }
}
