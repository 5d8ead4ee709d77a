namespace PlayerLib
{
    /// <summary>
    /// The player control's values as Player takes them.
    /// </summary>
    public static class PlayerCtl
    {
        /// <summary>
        /// Step directions for Player.Step: 1 steps forward, any other value back.
        /// </summary>
        public static class EnumStepKind
        {
            public const byte StepForward = 1;
            public const byte StepBackward = 2;
        }
    }
}
