using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// Shader names for character effects, grouped as string constants so callers share one
    /// spelling.
    /// </summary>
    public class ShaderEffectType
    {
        /// <summary>
        /// 琉炼特效
        /// </summary>
        public const string AlphaChange = "nx_alpha_change";
        /// <summary>
        /// 被挨打特效
        /// </summary>
        public const string BeAttack = "nx_character_beattack";
        /// <summary>
        /// 角色
        /// </summary>
        public const string Character = "nx_character";
        /// <summary>
        /// 角色去除遮挡
        /// </summary>
        public const string CharacterOcclusion = "nx_character_occlusion";
    }

    /// <summary>
    /// Shader names for interface effects; any new shader needs its name added here so lookups
    /// match.
    /// </summary>
    public class ShaderConfig
    {
        /// <summary>
        /// 灰度效果
        /// </summary>
        public const string UIGrayPath = "nx_ui_gray";
        
        /// <summary>
        /// 灰度渐变
        /// </summary>
        public const string UIGrayVerticalPath = "nx_ui_gray_vertical";

        /// <summary>
        /// 区域剪裁
        /// </summary>
        public const string UIRegionClipPath = "nx_ui_region_clip";

        /// <summary>
        /// Panel clipping shader, named without the Path suffix used by the others.
        /// </summary>
        public const string UIPanelClip = "nx_clip";

        /// <summary>
        /// 颜色叠加
        /// </summary>
        public const string UIColorAdditivePath = "nx_color_additive";

        /// <summary>
        /// 融合
        /// </summary>
        public const string UISplitAlpha = "nx_ui_split_alpha";

        /// <summary>
        /// 摄像机正常纹理
        /// </summary>
        public const string UICameraTexNormal = "nx_ui_texture";
    }
}
