namespace Analytics.Events.FVC.MainWindowEvents
{
    public static class MainWindowEvents
    {
        public class MenuFile : BaseEvent
        {
            public class AddVideo : BaseEvent { }
            public class AddAudio : BaseEvent { }
            public class AddDvd : BaseEvent { }
            public class AddPhoto : BaseEvent { }
            public class SaveProject : BaseEvent { }
            public class LoadProject : BaseEvent { }
            public class Options : BaseEvent { }
            public class Exit : BaseEvent { }
        }

        public class MenuEdit : BaseEvent
        {
            public class Edit : BaseEvent { }
            public class Paste : BaseEvent { }
            public class Remove : BaseEvent { }
            public class RemoveAll : BaseEvent { }
        }

        public class MenuConvert : BaseEvent { }

        public class MenuActivateKey : BaseEvent { }

        public class MenuHelp : BaseEvent
        {
            public class IntroVideo : BaseEvent { }
            public class SupportedFormats : BaseEvent { }
            public class SupportedSites : BaseEvent { }
            public class VersionHistory : BaseEvent { }
            public class RemoveBranding : BaseEvent { }
            public class GetMegaPack : BaseEvent { }
            public class About : BaseEvent { }
            public class PaymentSettings : BaseEvent { }
        }

        public class MenuDonate : BaseEvent { }

        public class PromotionPicture : BaseEvent { }

        public class Promotion : BaseEvent
        {
            public Promotion(PromotionType type)
            {
                Type = type;
            }

            public PromotionType Type { get; }
        }

        public static class TopButtons
        {
            public class AddVideo : BaseEvent { }
            public class AddAudio : BaseEvent { }
            public class AddDvd : BaseEvent { }
            public class AddPhoto : BaseEvent { }
            public class PasteUrl : BaseEvent { }
            public class DravotoCom : BaseEvent { }
        }

        public static class BottomButtonsBar
        {
            public class FormatClick : BaseEvent
            {
                public FormatClick(string format)
                {
                    Format = format;
                }

                public string Format { get; }
            }

            public class AddToFavorites : BaseEvent
            {
                public AddToFavorites(string format)
                {
                    Format = format;
                }

                public string Format { get; }
            }

            public class LeftScrollButton : BaseEvent
            {
                public string Direction => "Left";
            }

            public class RightScrollButton : BaseEvent
            {
                public string Direction => "Right";
            }
        }
    }
}
