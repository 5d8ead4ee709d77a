/*
 * Shows activation notices for single packs. Web, super speed, remove branding, subtitles, gold
 * and super sale each get an INotifyDialogShower that pairs that pack's title resource with its
 * text resource. The showers keep no state, so one instance can be shown any number of times.
 * CommonNotifyDialogShower can hold any two of them as its base and super-sale choices.
 */
using Common.DravotoDialogs;

namespace VideoConverter.Tools
{
    /// <summary>
    /// Each shower here creates a new DravotoDialogShower on every Show and uses the Information
    /// icon. Only the title and text differ between them.
    /// </summary>
    public class NotifyWebPackDialogShower : INotifyDialogShower
    {
        /// <summary>
        /// Show returns when the DravotoDialogShower call returns, and nothing is kept between
        /// calls.
        /// </summary>
        public void Show()
        {
            new DravotoDialogShower().Show(
                MiroVia.MsgWebPackActivatedTitle,                
                MiroVia.MsgWebPackActivatedText,
                DravotoDialogIcon.Information);
        }
    }

    public class NotifySuperSpeedPackDialogShower : INotifyDialogShower
    {
        public void Show()
        {
            new DravotoDialogShower().Show(
                MiroVia.MsgSuperSpeedPackActivatedTitle,
                MiroVia.MsgSuperSpeedPackActivatedText,
                DravotoDialogIcon.Information);
        }
    }

    public class NotifyRemoveBrandingDialogShower : INotifyDialogShower
    {
        public void Show()
        {
            new DravotoDialogShower().Show(
                MiroVia.MsgRemoveBrandingActivatedTitle,
                MiroVia.MsgRemoveBrandingActivatedText,
                DravotoDialogIcon.Information);
        }
    }

    public class NotifySubtitlesPackDialogShower : INotifyDialogShower
    {
        public void Show()
        {
            new DravotoDialogShower().Show(
                MiroVia.MsgSubtitlesPackActivatedTitle,
                MiroVia.MsgSubtitlesPackActivatedText,
                DravotoDialogIcon.Information);
        }
    }

    public class NotifyGoldPackDialogShower : INotifyDialogShower
    {
        public void Show()
        {
            new DravotoDialogShower().Show(
                MiroVia.MsgGoldPackActivatedTitle,
                MiroVia.MsgGoldPackActivatedText,
                DravotoDialogIcon.Information);
        }
    }

    public class NotifySuperSalePackDialogShower : INotifyDialogShower
    {
        public void Show()
        {
            // The super sale notice passes an empty text, so its title resource is the only
            // wording it supplies.
            new DravotoDialogShower().Show(
                MiroVia.MsgSuperSalePackActivatedTitle,
                "",
                DravotoDialogIcon.Information);
        }
    }
}
