/*
 * Maps an animation type and a show or hide use to the resource key of the storyboard that
 * BaseCustomWindow.GetAnimation looks up. Any pair it does not know gives an empty string.
 */
namespace Dravoto.CustomControls
{
    public static class AnimationTypeExtensions
    {
        /// <summary>
        /// One resource key per type and usage. Each must match a storyboard resource reachable
        /// from the window for that animation to play.
        /// </summary>
        private const string ShowAnimationOpacityOnly = "PART_ShowOpacityOnlyAnimation";
        private const string ShowAnimationOpacityResize = "PART_ShowOpacityResizeAnimation";

        private const string HideAnimationOpacityOnly = "PART_HideOpacityOnlyAnimation";
        private const string HideAnimationOpacityResize = "PART_HideOpacityResizeAnimation";

        /// <summary>
        /// Example: OpacityResize with HideWindow gives PART_HideOpacityResizeAnimation. Any type
        /// other than OpacityOnly or OpacityResize, such as None, and any usage other than
        /// ShowWindow or HideWindow, gives an empty string, which GetAnimation turns into a null
        /// storyboard.
        /// </summary>
        public static string GetAnimationName(this AnimationType animationType, AnimationUsage animationUsage)
        {
            switch (animationType)
            {
                case AnimationType.OpacityOnly:
                    {
                        switch (animationUsage)
                        {
                            case AnimationUsage.ShowWindow:
                                {
                                    return ShowAnimationOpacityOnly;
                                }
                            case AnimationUsage.HideWindow:
                                {
                                    return HideAnimationOpacityOnly;
                                }
                            default:
                                {
                                    return string.Empty;
                                }
                        }
                    }
                case AnimationType.OpacityResize:
                    {
                        switch (animationUsage)
                        {
                            case AnimationUsage.ShowWindow:
                                {
                                    return ShowAnimationOpacityResize;
                                }
                            case AnimationUsage.HideWindow:
                                {
                                    return HideAnimationOpacityResize;
                                }
                            default:
                                {
                                    return string.Empty;
                                }
                        }
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }
    }
}
