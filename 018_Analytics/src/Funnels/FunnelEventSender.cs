/*
 * Translates typed analytics events from several applications into named funnel events and hands
 * them to a shared accumulating HTTP sender. Send matches the event's runtime type, builds a
 * FunnelEventBuilder stamped with the stored user, session and application values, then adds a
 * name, an optional label, optional parameters and the caller's elapsed time. Main-window click
 * events are passed to SendMainWindowEvent, which only picks a label and parameters. Editor
 * command events go through SendFunnelEventOnce, which remembers each event's unique key so a key
 * is sent at most once per sender instance. Send returns false only for event types that no case
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Analytics.Common;
using Analytics.Events;
using Analytics.Events.Common;
using Analytics.Events.Common.FileInfoStatisticsReceivedEvents;
using Analytics.Events.FAC;
using Analytics.Events.FVC;
using Analytics.Events.FVC.ChooseFormatPropertiesEvents;
using Analytics.Events.FVC.Editor;
using Analytics.Events.FVC.FileCountSurveyWindowEvents;
using Analytics.Events.FVC.LinkFieldEvents;
using Analytics.Events.FVC.MainWindowEvents;
using static Analytics.Events.FVC.MainWindowEvents.MainWindowEvents;
using Analytics.Events.FVC.SplitTests;
using Analytics.Events.FVC.SplitTests.EmailCollectingSoft;
using Analytics.Events.FVC.SplitTests.PlayerAfterConversionEvents;
using Analytics.Events.FVC.SplitTests.SlowSpeedAttentionPopupEvents;
using Analytics.Events.FVD;
using Analytics.Events.FVD.PremiumPack;
using Analytics.UserBehaviour;

namespace Analytics.Funnels
{
	/// <summary>
	/// Implements IAnalyticsSender by turning known events into FunnelEvent objects. Send is the
	/// only public entry point; every other member is a helper that builds or forwards an event.
	/// </summary>
	public class FunnelEventSender : IAnalyticsSender
	{
		private readonly AccumulativeHttpSender _accumulativeHttpSender;
		/// <summary>
		/// Unique keys of editor events that SendFunnelEventOnce has already forwarded. It is
		/// filled for the life of the instance and never cleared, so a repeated key stays
		/// suppressed until a new sender is made.
		/// </summary>
		private readonly HashSet<string> _eventHashes = new HashSet<string>();
		/// <summary>
		/// The user, session and application values are passed to FunnelEventBuilder.Create on
		/// every event, so all events from one instance carry the same three identifiers.
		/// </summary>
		private readonly string _userId;
		private readonly string _sessionId;
		private readonly string _application;
		private readonly IElapsedTimer _elapsedTimer;

		/// <summary>
		/// Stores the sender and the three identifiers exactly as given; no argument is checked
		/// here, so a null sender only fails later, when SendEvent first forwards an event.
		/// </summary>
		public FunnelEventSender(AccumulativeHttpSender accumulativeHttpSender, string userId, string sessionId, string application)
		{
			_accumulativeHttpSender = accumulativeHttpSender;
			_userId = userId;
			_sessionId = sessionId;
			_application = application;
		}

		/// <summary>
		/// Returns true when the event's type matches a case, even if that case chooses to send
		/// nothing, and false only through the default branch. Type patterns also match subclasses,
		/// so the order of cases decides which branch an event inherits from.
		/// </summary>
		public bool Send(IEvent @event, long elapsed)
		{
			switch (@event)
			{
				// The only case that passes a version taken from the event itself,
				// e.ParametersVersion, instead of a fixed number. The true argument sets the
				// sendRightNow flag of SendEvent.
				case ApplicationOpenedEvent e:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Open Application")
						.WithLabel(e.Label)
						.WithElapsedTime(elapsed)
						.WithParameters(e.Parameters, e.ParametersVersion), true);
					break;
				// Session start is reported with the elapsed time it had when the event was
				// created, not when it is sent. Example: elapsed is 10000 and the event was
				// created 2500 ms ago, so sessionElapsed becomes 10000 - 2500 = 7500.
				case FvcStartSessionEvent startEvent:
					// DateTime.Now minus CreationDateTime gives the age of the event; the cast to
					// long truncates any fraction of a millisecond before it is subtracted.
					var sessionElapsed = elapsed - (long)(DateTime.Now - startEvent.CreationDateTime).TotalMilliseconds;
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Start Session")
						.WithParameters(startEvent.Parameters)
						.WithElapsedTime(sessionElapsed));
					break;
				// Sent under the fixed name Open with the fixed label ApplicationWithCountry;
				// country and language travel only in the parameters.
				case ApplicationWithLanguageEvent applicationWithLanguageEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Open")
						.WithLabel("ApplicationWithCountry")
						.WithParameters(new { Country = applicationWithLanguageEvent.Country, Language = applicationWithLanguageEvent.Language })
						.WithElapsedTime(elapsed));
					break;
				// The start and finish cases below use the same four parameter fields, so start
				// and completed downloads can be paired by format, size, duration and quality.
				case FvcStartVideoDownloadEvent startVideoDownloadEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
					.WithName("Start video download")
					.WithParameters(new {Format = startVideoDownloadEvent.Format, 
										 Size = startVideoDownloadEvent.Size, 
										 Duration = startVideoDownloadEvent.Duration,
										VideoQuality = startVideoDownloadEvent.VideoQuality})
					.WithElapsedTime(elapsed));
					break;
				case FvcFinishVideoDownloadEvent finishVideoDownloadEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
					.WithName("Video download")
						.WithParameters(new
						{
							Format = finishVideoDownloadEvent.Format,
							Size = finishVideoDownloadEvent.Size,
							Duration = finishVideoDownloadEvent.Duration,
							VideoQuality = finishVideoDownloadEvent.VideoQuality
						})
					.WithElapsedTime(elapsed));
					break;
				case FvcDownloadingErrorEvent errorEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("DownloadingError")
						.WithParameters(new { Format = errorEvent.Format })
						.WithElapsedTime(elapsed));
					break;
				// The discard pattern matches on type alone; an empty anonymous object is still
				// passed so the event carries parameter version 2 with no fields.
				case ShowMainWindowFirstTimeEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("MainWindowFirstTimePerSession")
						.WithParameters(new {}, 2)
						.WithElapsedTime(elapsed));
					break;
				case ClickConvertToButtonEvent convertToButtonEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("Convert to")
						.WithParameters(new {Format = convertToButtonEvent.Format, From = convertToButtonEvent.From}, 2)
						.WithElapsedTime(elapsed));
					break;
				// Close and crash events pass both flags as true, so they are forwarded with
				// sendRightNow and sendSynchronously set, unlike most events, which leave both
				// false.
				case CloseApplicationEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Close Application")
						.WithElapsedTime(elapsed), true, true);
					break;
				case CrashSessionEvent crashSessionEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Crash Application")
						.WithParameters(new { Message = crashSessionEvent.Message })
						.WithElapsedTime(elapsed), true, true);
					break;
				// ExpandoObject is used so that Location can be left out entirely rather than sent
				// as a null field.
				case ShowPackOfferEvent packOfferEvent:
					dynamic parameters = new ExpandoObject();
					// The label joins the pack name with a Forced suffix when IsForced is set.
					// Example: PackName "Gold" with IsForced true gives "Offer::GoldForced"; with
					// IsForced false it gives "Offer::Gold".
					parameters.Label = string.Format("Offer::{0}{1}", packOfferEvent.PackName, packOfferEvent.IsForced ? "Forced" : string.Empty);
					parameters.Features = packOfferEvent.Features;

					if (packOfferEvent.Location != null)
					{
						parameters.Location = packOfferEvent.Location;
					}

					SendEvent(FunnelEventBuilder
						.Create(_userId, _sessionId, _application)
						.WithName("Show offer")
						.WithParameters(parameters, 2)
						.WithElapsedTime(elapsed));
					break;
				case ClickPaymentButtonEvent clickPaymentButtonEvent:
					// Locals declared in one case share the scope of the whole switch block, which
					// is why each case that needs a local gives it its own distinct name.
					var parametersClickPaymentButtonEvent = CreateParameters(clickPaymentButtonEvent);
					
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Execute command")
						.WithParameters(parametersClickPaymentButtonEvent, 2)
						.WithElapsedTime(elapsed));
					break;
				// The label is "with" or "without" depending on HasBlackBars; the event has no
				// parameters.
				case AddVideoWithBlackBarsEvent videoWithBlackBarsEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Video Blackbars")
						.WithLabel(videoWithBlackBarsEvent.HasBlackBars ? "with" : "without")
						.WithElapsedTime(elapsed));
					break;
				// FileId, the URL fields and Format are each added only when present, and the
				// parameter version then records which set was used: 6 when Format is present and
				// 4 when it is not.
				case ItemAddedSuccessEvent itemAddedSuccessEvent:
					dynamic paramaters_ItemAddedSuccessEvent = new ExpandoObject();
					paramaters_ItemAddedSuccessEvent.Type = itemAddedSuccessEvent.Type.ToAnalyticsString();

					if (!string.IsNullOrWhiteSpace(itemAddedSuccessEvent.FileId))
					{
						paramaters_ItemAddedSuccessEvent.FileId = itemAddedSuccessEvent.FileId;
					}

					// Both Domain and Url come from the one Uri: Host gives the domain and
					// AbsoluteUri the full address.
					if (itemAddedSuccessEvent.ItemUrl != null)
					{
						paramaters_ItemAddedSuccessEvent.Domain = itemAddedSuccessEvent.ItemUrl.Host;
						paramaters_ItemAddedSuccessEvent.Url = itemAddedSuccessEvent.ItemUrl.AbsoluteUri;
					}

					// When Format is set, this branch sends with version 6 and leaves the switch
					// through its own break, so the version 4 send below runs only when Format is
					// null, empty or whitespace.
					if (!string.IsNullOrWhiteSpace(itemAddedSuccessEvent.Format))
					{
						paramaters_ItemAddedSuccessEvent.Format = itemAddedSuccessEvent.Format;

						SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
							.WithName("Add item")
							.WithLabel(itemAddedSuccessEvent.Source.ToAnalyticsString())
							.WithParameters(paramaters_ItemAddedSuccessEvent, 6)
							.WithElapsedTime(elapsed));
						break;
					}

					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add item")
						.WithLabel(itemAddedSuccessEvent.Source.ToAnalyticsString())
						.WithParameters(paramaters_ItemAddedSuccessEvent, 4)
						.WithElapsedTime(elapsed));

					break;
				// Reported under the same name Add item as a successful add, but Format is always
				// the fixed value "hd" and the version is 5, which keeps it apart from the 4 and 6
				// used above.
				case UnsupportedVideoAddedSuccessEvent unsupportedVideoAddedSuccessEvent:
					dynamic paramaters_UnsupportedVideoAddedSuccessEvent = new ExpandoObject();
					paramaters_UnsupportedVideoAddedSuccessEvent.Type = unsupportedVideoAddedSuccessEvent.Type.ToAnalyticsString();
					paramaters_UnsupportedVideoAddedSuccessEvent.Format = "hd";

					if (!string.IsNullOrWhiteSpace(unsupportedVideoAddedSuccessEvent.FileId))
					{
						paramaters_UnsupportedVideoAddedSuccessEvent.FileId = unsupportedVideoAddedSuccessEvent.FileId;
					}

					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add item")
						.WithLabel(unsupportedVideoAddedSuccessEvent.Source.ToAnalyticsString())
						.WithParameters(paramaters_UnsupportedVideoAddedSuccessEvent, 5)
						.WithElapsedTime(elapsed));
					break;

				// Despite the local's name, this case reports a failed add of any item type, as a
				// shown AddFileErrorNotification.
				case ItemAddedFailedEvent itemAddedFailedEvent:
					dynamic paramaters_VideoAddedFailedEvent = new ExpandoObject();
					paramaters_VideoAddedFailedEvent.Type = itemAddedFailedEvent.Type.ToAnalyticsString();

					if (!string.IsNullOrWhiteSpace(itemAddedFailedEvent.FileId))
					{
						paramaters_VideoAddedFailedEvent.FileId = itemAddedFailedEvent.FileId;
					}

					// Domain and Url are copied only for URL items; for file items only Type and
					// an optional FileId are sent.
					if (itemAddedFailedEvent.Type == AddedItemType.Url)
					{
						paramaters_VideoAddedFailedEvent.Domain = itemAddedFailedEvent.Domain;
						paramaters_VideoAddedFailedEvent.Url = itemAddedFailedEvent.ItemUrl;
					}

					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("AddFileErrorNotification")
						.WithParameters(paramaters_VideoAddedFailedEvent, 4)
						.WithElapsedTime(elapsed));
					break;

				// The Add error cases all use version 1 and take the label straight from the
				// event's Source; only the DVD case below converts Source with ToAnalyticsString.
				case VideoAddedFailedEvent videoAddedFailedEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add error Video")
						.WithLabel(videoAddedFailedEvent.Source)
						.WithParameters(new
						{
							Extension = videoAddedFailedEvent.Extension,
							FileId = videoAddedFailedEvent.FileId,
							FileSize = videoAddedFailedEvent.FileSize,
							GeneralFormat = videoAddedFailedEvent.GeneralFormat,
							VideoFormat = videoAddedFailedEvent.VideoFormat,
							VideoCodecId = videoAddedFailedEvent.VideoCodecId,
							AudioFormat = videoAddedFailedEvent.AudioFormat,
							AudioCodecId = videoAddedFailedEvent.AudioCodecId
						}, 1)
						.WithElapsedTime(elapsed));
					break;
				case PhotoAddedFailedEvent photoAddedFailedEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add error Photo")
						.WithLabel(photoAddedFailedEvent.Source)
						.WithParameters(new
						{
							Extension = photoAddedFailedEvent.Extension,
							FileSize = photoAddedFailedEvent.FileSize,
							GeneralFormat = photoAddedFailedEvent.GeneralFormat
						}, 1)
						.WithElapsedTime(elapsed));
					break;
				// Passes null as the parameters with version 1, so the event carries a version but
				// no parameter object.
				case DvdAddedFailedEvent dvdAddedFailedEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add error DVD")
						.WithLabel(dvdAddedFailedEvent.Source.ToAnalyticsString())
						.WithParameters(null, 1)
						.WithElapsedTime(elapsed));
					break;
				case AudioAddedFailedEvent audioAddedFailedEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add error Audio")
						.WithLabel(audioAddedFailedEvent.Source)
						.WithParameters(new
						{
							Extension = audioAddedFailedEvent.Extension,
							FileId = audioAddedFailedEvent.FileId,
							FileSize = audioAddedFailedEvent.FileSize,
							GeneralFormat = audioAddedFailedEvent.GeneralFormat,
							AudioFormat = audioAddedFailedEvent.AudioFormat,
							AudioCodecId = audioAddedFailedEvent.AudioCodecId
						}, 1)
						.WithElapsedTime(elapsed));
					break;
				case UnknownFileAddedFailedEvent eventBase:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add error Unknown")
						.WithLabel(eventBase.Source)
						.WithParameters(new
						{
							Extension = eventBase.Extension,
							FileId = eventBase.FileId,
							FileSize = eventBase.FileSize,
							GeneralFormat = eventBase.GeneralFormat,
							VideoFormat = eventBase.VideoFormat,
							VideoCodecId = eventBase.VideoCodecId,
							AudioFormat = eventBase.AudioFormat,
							AudioCodecId = eventBase.AudioCodecId
						}, 1)
						.WithElapsedTime(elapsed));
					break;
				// URL failures send only Domain and Url, with none of the file fields that the
				// video, audio and unknown-file cases carry.
				case UrlAddedFailedEvent eventBase:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add error URL")
						.WithLabel(eventBase.Source)
						.WithParameters(new
						{
							Domain = eventBase.Domain,
							Url = eventBase.Url
						}, 1)
						.WithElapsedTime(elapsed));
					break;
				// The format-properties window cases send the format under version 2, except the
				// high-quality button, which uses version 1, and the convert button, which also
				// sends PresetName under version 3.
				case FormatPropertiesWindowShownEvent propertiesWindowShownEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("FormatPropertiesWindow")
						.WithParameters(new { Format = propertiesWindowShownEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				case FormatPropertiesWindowClosedEvent propertiesWindowClosedEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("FormatPropertiesWindowClose")
						.WithParameters(new { Format = propertiesWindowClosedEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				case RemoveBrandingButtonOnFormatPropertiesWindowClickEvent removeBrandingClickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("FormatPropertiesWindowRemoveLogoButton")
						.WithParameters(new { Format = removeBrandingClickEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				case ConvertInHighQualityButtonOnFormatPropertiesWindowClickEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("FormatPropertiesWindowHighQualityButton")
						.WithParameters(new { Format = clickEvent.Format }, 1)
						.WithElapsedTime(elapsed));
					break;
				// The projection new {eventBase.Format} produces a field named Format, the same as
				// writing Format = eventBase.Format.
				case UnlockPresetsAreaClickEvent eventBase:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("UnlockPresets")
						.WithParameters(new {eventBase.Format}, 1)
						.WithElapsedTime(elapsed));
					break;
				case ConvertButtonOnFormatPropertiesWindowClickEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("FormatPropertiesWindowConvertButton")
						.WithParameters(new { Format = clickEvent.Format, PresetName = clickEvent.PresetName }, 3)
						.WithElapsedTime(elapsed));
					break;
				case ShowFileInFolderClickEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("ConversionWindowShowInFolderButton")
						.WithParameters(new { Format = clickEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				case PlayConvertedFileClickEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("ConversionWindowPlayConvertedButton")
						.WithParameters(new { Format = clickEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				case ClickRemoveBrandingOnRemoveBrandingPopupEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("LogoNotificationPopupConvertWithoutLogo")
						.WithParameters(new { Format = clickEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				case ClickHighQualityOnQualityNotificationPopupEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("QualityNotificationPopupConvertInHighQuality")
						.WithParameters(new { Format = clickEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				case ClickContinueOnRemoveBrandingPopupEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("LogoNotificationPopupContinueWithLogo")
						.WithParameters(new { Format = clickEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				case ClickContinueWithLowQualityOnQualityNotificationPopupEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("QualityNotificationPopupContinueWithLowQuality")
						.WithParameters(new { Format = clickEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				case CloseRemoveBrandingPopupEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("LogoNotificationPopupClose")
						.WithParameters(new { Format = clickEvent.Format }, 2)
						.WithElapsedTime(elapsed));
					break;
				// Every event deriving from BaseEvent is handled here and Send returns true for
				// it, even when SendMainWindowEvent finds no matching label and sends nothing.
				case BaseEvent @base:
					SendMainWindowEvent(@base, elapsed);
					break;
				// The label defaults to the main-window buttons text and becomes "From clipboard"
				// for any other Way value, not only one particular one.
				case AddUrlEvent addUrlEvent:
					string label = "From main window buttons URL";
					if (addUrlEvent.Way != Way.MainWindowButtons)
					{
						label = "From clipboard";
					}

					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add URL")
						.WithLabel(label)
						.WithElapsedTime(elapsed));
					break;
				// The completion notification and the conversion window send the same four fields
				// under version 6; the failure notification below drops FilesCount and uses
				// version 4.
				case ConversionCompleteNotificationShowEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("ConversionCompleteNotification")
						.WithParameters(new
						{
							Format = clickEvent.Format,
							ParameterFfmpeg = clickEvent.ParameterFfmpeg.ToAnalyticString(),
							FilesCount = clickEvent.FilesCount,
							PresetName = clickEvent.PresetName
						}, 6)
						.WithElapsedTime(elapsed));
					break;
				case ConversionWindowShowEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("ConversionWindow")
						.WithParameters(new
						{
							Format = clickEvent.Format,
							ParameterFfmpeg = clickEvent.ParameterFfmpeg.ToAnalyticString(),
							FilesCount = clickEvent.FilesCount,
							PresetName = clickEvent.PresetName
						}, 6)
						.WithElapsedTime(elapsed));
					break;
				case PresetsListShowEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("Presets")
						.WithParameters(new { Format = clickEvent.Format }, 1)
						.WithElapsedTime(elapsed));
					break;
				case NoInputFilesNotificationShowEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("NoInputFilesNotification")
						.WithParameters(new { Format = clickEvent.Format })
						.WithElapsedTime(elapsed));
					break;
				case ConversionWindowCloseWithConversionInterruptionClickEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("ConversionWindowCloseWithConversionInterruption")
						.WithParameters(new { Format = clickEvent.Format })
						.WithElapsedTime(elapsed));
					break;
				case ConversionWindowCancelWithConversionInterruptionClickEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("ConversionWindowCancelWithConversionInterruption")
						.WithParameters(new { Format = clickEvent.Format })
						.WithElapsedTime(elapsed));
					break;
				case ConversionWindowPauseClickEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("ConversionWindowPause")
						.WithParameters(new { Format = clickEvent.Format })
						.WithElapsedTime(elapsed));
					break;
				case ConversionWindowResumeClickEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("ConversionWindowResume")
						.WithParameters(new { Format = clickEvent.Format })
						.WithElapsedTime(elapsed));
					break;
				case ShowRemoveBrandingPopupEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("LogoNotificationPopup")
						.WithParameters(new { Format = clickEvent.Format })
						.WithElapsedTime(elapsed));
					break;
				// Shares the label FormatPropertiesWindowRemoveLogoButton with the click case
				// above; the name Show is what tells the two apart.
				case RemoveBrandingOutputFormShownEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("FormatPropertiesWindowRemoveLogoButton")
						.WithParameters(new { Format = clickEvent.Format })
						.WithElapsedTime(elapsed));
					break;
				case ConversionFailedNotificationShowEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("ConversionFailedNotification")
						.WithParameters(new
						{
							Format = clickEvent.Format,
							ParameterFfmpeg = clickEvent.ParameterFfmpeg.ToAnalyticString(),
							PresetName = clickEvent.PresetName
						}, 4)
						.WithElapsedTime(elapsed));
					break;
				// The boolean is folded into the label, giving either "Join ToEnable" or "Join
				// ToDisable".
				case JoinEvent eventBase:
					SendEvent(FunnelEventBuilder
						.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel($"Join {(eventBase.ToEnable ? "ToEnable" : "ToDisable")}")
						.WithElapsedTime(elapsed));
					break;
				case ShowInsertKeyWindowEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("InsertKeyWindow")
						.WithElapsedTime(elapsed));
					break;
				case InsertKeyWindowWithKeyEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("InsertKeyWindowWithKey")
						.WithParameters(new { LicenseKey = clickEvent.LicenseKey })
						.WithElapsedTime(elapsed));
					break;
				case InsertKeyWindowWithKeyClosedEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Close")
						.WithLabel("InsertKeyWindowWithKey")
						.WithElapsedTime(elapsed));
					break;
				case KeyActivationLoadingWindowShowEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("KeyActivationLoadingWindow")
						.WithElapsedTime(elapsed));
					break;
				case KeyActivationSuccessWindowShowEvent clickEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("KeyActivationSuccessWindow")
						.WithParameters(new { LicenseKey = clickEvent.LicenseKey })
						.WithElapsedTime(elapsed));
					break;
				case KeyActivationSuccessWindowClickEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("KeyActivationSuccessWindow")
						.WithElapsedTime(elapsed));
					break;
				case KeyActivationProcessStartedEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Start")
						.WithLabel("KeyActivationProcess")
						.WithElapsedTime(elapsed));
					break;
				case VideoPreviewEditorButtonClickEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("VideoPreviewEditorButton")
						.WithElapsedTime(elapsed));
					break;
				case ReceivedSuccessfullyEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("GetFileInfo")
						.WithLabel("ReceivedSuccessfully")
						.WithElapsedTime(elapsed));
					break;
				case ReceivedWithFailEvent failEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("GetFileInfo")
						.WithLabel("ReceivedWithFail")
						.WithParameters(new { AdditionalInfo = failEvent.AdditionalInfo })
						.WithElapsedTime(elapsed));
					break;
				case ShowSurveyAfterOfferEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("SurveyAfterOffer")
						.WithElapsedTime(elapsed));
					break;
				// The selected variant is placed into the label itself, so each variant arrives as
				// its own label rather than as a parameter.
				case OkSurveyButtonClickedEvent surveyEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel($"SurveyAfterOffer_{surveyEvent.SelectedVariant}")
						.WithElapsedTime(elapsed));
					break;
				case CloseSurveyButtonClickedEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Close")
						.WithLabel("SurveyAfterOffer")
						.WithElapsedTime(elapsed));
					break;
				case ShowBeforeConversionEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("SpeedNotificationPopupBeforeConversion")
						.WithElapsedTime(elapsed));
					break;
				case ShowDuringConversionEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("SpeedNotificationPopupDuringConversion")
						.WithElapsedTime(elapsed));
					break;
				// One event type covers both popups; DuringConversion chooses between the
				// during-conversion and before-conversion SpeedUp labels.
				case SpeedNotificationPopupSpeedUpClickedEvent speedUpEvent:
					string labelSpeed = speedUpEvent.DuringConversion
						? "SpeedNotificationPopupDuringConversionSpeedUp"
						: "SpeedNotificationPopupBeforeConversionSpeedUp";
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel(labelSpeed)
						.WithElapsedTime(elapsed));
					break;
				case PlayVideoButtonClicked _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("ConversionWindowPlayVideoButton")
						.WithElapsedTime(elapsed));
					break;
				case BeforeConversionContinueSlowlyClickedEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("SpeedNotificationPopupBeforeConversionContinueSlowly")
						.WithElapsedTime(elapsed));
					break;
				case DuringConversionContinueSlowlyClickedEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("SpeedNotificationPopupDuringConversionContinueSlowly")
						.WithElapsedTime(elapsed));
					break;
				// Qualified with the full namespace because FileCountSurveyWindowEvents, which is
				// also imported, declares a type with the same short name ShowEvent.
				case Events.FVC.SplitTests.PlayerAfterConversionEvents.ShowEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("PlayerWindow")
						.WithElapsedTime(elapsed));
					break;
				case RemoveLogoClickedEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("PlayerWindowRemoveLogoButton")
						.WithElapsedTime(elapsed));
					break;
				case ShowInFolderButtonClickedEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("PlayerWindowShowInFolderButton")
						.WithElapsedTime(elapsed));
					break;
				// Qualified for the same reason as ShowEvent: both imported namespaces declare a
				// type named CloseEvent.
				case Events.FVC.SplitTests.PlayerAfterConversionEvents.CloseEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Close")
						.WithLabel("PlayerWindow")
						.WithElapsedTime(elapsed));
					break;
				// The interpolations turn PaymentSystem and OfferType into their string forms,
				// while Location and Features are stored as they are; unlike ShowPackOfferEvent,
				// Location is set here even when it is null.
				case OpenCheckoutInBrowserEvent clickEvent:
					dynamic dynamicParameters = new ExpandoObject();
					dynamicParameters.Label = $"Click button::{clickEvent.Product}";
					dynamicParameters.PaymentSystem = $"{clickEvent.PaymentSystem}";
					dynamicParameters.Pack = $"{clickEvent.OfferType}";
					dynamicParameters.Location = clickEvent.PurchaseFormSource;
					dynamicParameters.Features = clickEvent.Features;
					SendEvent(FunnelEventBuilder
						.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("CheckoutInBrowser")
						.WithParameters(dynamicParameters, 2)
						.WithElapsedTime(elapsed));
					break;
				// The file-count survey's own ShowEvent and CloseEvent are qualified against the
				// player-window types with the same names; its close is reported as a Click on the
				// cross label.
				case Events.FVC.FileCountSurveyWindowEvents.ShowEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("FileCountSurveyWindow")
						.WithElapsedTime(elapsed));
					break;
				case SelectOneFileEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("OnlyOneFileCountSurveyWindow")
						.WithElapsedTime(elapsed));
					break;
				case SelectSeveralFilesEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("SeveralFilesCountSurveyWindow")
						.WithElapsedTime(elapsed));
					break;
				case Events.FVC.FileCountSurveyWindowEvents.CloseEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("CrossFileCountSurveyWindow")
						.WithElapsedTime(elapsed));
					break;
				case PasteUrlEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("LinkFieldPasteURL")
						.WithElapsedTime(elapsed));
					break;
				case DownloadWithLinkEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("LinkFieldDownloadWithLink")
						.WithElapsedTime(elapsed));
					break;
				case DownloadWithoutLinkEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("LinkFieldDownloadWithoutLink")
						.WithElapsedTime(elapsed));
					break;
				case PressEnterDownloadWithLinkEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("LinkFieldEnterWithLink")
						.WithElapsedTime(elapsed));
					break;
				case PressEnterDownloadWithoutLinkEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("LinkFieldEnterWithoutLink")
						.WithElapsedTime(elapsed));
					break;
				case LinkFieldClearEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("LinkFieldClear")
						.WithElapsedTime(elapsed));
					break;
				case NotActivatedFormatsAreaEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("NotActivatedFormatsArea")
						.WithElapsedTime(elapsed));
					break;
				case ShowProtectedVideoPopup _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("ProtectedVideoPopup")
						.WithElapsedTime(elapsed));
					break;
				case ShowPresetWindowEvent showPresetWindowEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("PresetWindow")
						.WithParameters(new {showPresetWindowEvent.Format}, 2)
						.WithElapsedTime(elapsed));
					break;
				case ClickDownloadEvent clickDownloadEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("PresetWindowDownload")
						.WithParameters(new {Format = clickDownloadEvent.Format, PresetName = clickDownloadEvent.PresetName, MaxAvailableQuality = clickDownloadEvent.MaxAvailableQuality},  2)
						.WithElapsedTime(elapsed));
					break;
				case ShowPresetWindowFormatsEvent showPresetWindowFormatsEvents:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("PresetWindowFormats")
						.WithParameters(new { showPresetWindowFormatsEvents.Format })
						.WithElapsedTime(elapsed));
					break;
				case ShowChangeLanguageWindowEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("ChangeLanguageWindow")
						.WithElapsedTime(elapsed));
					break;
				case ClickChangeLanguageOKEvent clickChangeLanguageOKEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("ChangeLanguageOK")
						.WithParameters(new { Language = clickChangeLanguageOKEvent.Language })
						.WithElapsedTime(elapsed));
					break;
				// The FVC playlist start is sent with no parameters, while its finish sends the
				// checked and downloaded file counts.
				case FvcStartPlaylistDownloadEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
					.WithName("Start playlist download")
						.WithElapsedTime(elapsed));
					break;
				case FvcFinishPlaylistDownloadEvent finishPlaylistDownloadEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Playlist download")
						.WithParameters(new
						{
							CheckedFilesCount = finishPlaylistDownloadEvent.CheckedFilesCount,
							DownloadedFilesCount = finishPlaylistDownloadEvent.DownloadedFilesCount
						})
					.WithElapsedTime(elapsed));
					break;
				// The anonymous object mixes an explicit Label with two projected members, so the
				// fields are named Label, Location and Features.
				case ClickBuyTheKeyEvent clickBuyTheKeyEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("BuyTheKeyButton")
						.WithParameters(new { Label = $"Offer::{clickBuyTheKeyEvent.PackName}", clickBuyTheKeyEvent.Location, clickBuyTheKeyEvent.Features})
						.WithElapsedTime(elapsed));
					break;
				case ClickAlreadyHaveKeyButtonEvent clickAlreadyHaveKeyButtonEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("IAlreadyHaveTheKeyButton")
						.WithParameters(new { Label = $"Offer::{clickAlreadyHaveKeyButtonEvent.PackName}", clickAlreadyHaveKeyButtonEvent.Location, clickAlreadyHaveKeyButtonEvent.Features})
						.WithElapsedTime(elapsed));
					break;
				// The Google and Facebook logins differ only in AuthType; EmailBehavior comes from
				// EmailCollected, whereas an email login below always reports with_email.
				case GoogleLogin googleLogin:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Startup_collecting_email")
						.WithParameters(new { AuthType = "google_login", EmailBehavior = googleLogin.EmailCollected ? "with_email" : "without_email"})
						.WithElapsedTime(elapsed));
					break;
				case FacebookLogin facebookLogin:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Startup_collecting_email")
						.WithParameters(new { AuthType = "facebook_login", EmailBehavior = facebookLogin.EmailCollected ? "with_email" : "without_email"})
						.WithElapsedTime(elapsed));
					break;
				case EmailLogin _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Startup_collecting_email")
						.WithParameters(new { AuthType = "user_email", EmailBehavior = "with_email" })
						.WithElapsedTime(elapsed));
					break;
				// These editor commands share one body: the name comes from the runtime type
				// through CreateNameByType, and SendFunnelEventOnce drops any command whose unique
				// key was already sent by this instance.
				case SubtitlesPackComingSoonCommand _:
				case RedoCommand _:
				case FlipHorCommand _:
				case FlipVerCommand _:
				case UndoSelectCommand _:
				case StepBegin _:
				case StepEnd _:
				case SetPlaybackPositionCommand _:
				case Play _:
				case OpenWindow _:
				case CloseWindow _:
				case CancelCommand _:
				case DeleteIntervalCommand _:
				case EndCutCommand _:
				case StartCutCommand _:
				case Pause _:
				case SceneSearchStart _:
				case SceneSearchStop _:
				case RotateRightCommand _:
				case RotateLeftCommand _:
				case ToEndCutCommand _:
				case ToStartCutCommand _:
				case UndoCommand _:
				case Mute _:
				case Stop _:
					// The as cast yields null for any event that does not implement
					// IUniqueKeyEvent, and SendFunnelEventOnce reads UniqueKey without a null
					// check, so each type listed above must implement that interface.
					SendFunnelEventOnce(@event as IUniqueKeyEvent, FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName(CreateNameByType(@event))
						.WithElapsedTime(elapsed));
					break;
				// OkCommand follows the same once-per-key path as the commands above and also adds
				// its Action as the label.
				case OkCommand command:
					SendFunnelEventOnce(@event as IUniqueKeyEvent, FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName(CreateNameByType(command))
						.WithLabel(command.Action)
						.WithElapsedTime(elapsed));
					break;
				// The two FVD offer cases share the name and label Purchase offer and differ only
				// in the fixed PackName parameter.
				case FvdShowOfferEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("Purchase offer")
						.WithParameters(new { PackName = "Premium" })
						.WithElapsedTime(elapsed));
					break;
				case FvdShowRemoveBrandingOfferEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Show")
						.WithLabel("Purchase offer")
						.WithParameters(new { PackName = "RemoveBranding" })
						.WithElapsedTime(elapsed));
					break;
				case FvdClickPayOnPaymentButtonEvent clickPayOnPaymentButtonEvent:
					string packName = clickPayOnPaymentButtonEvent.PackName;
					string paySystem = clickPayOnPaymentButtonEvent.PaySystem;
					string paymentType = clickPayOnPaymentButtonEvent.PaymentType;
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Click")
						.WithLabel("Payment system")
						.WithParameters(new
						{
							PackName = packName,
							PaymentType = paymentType,
							PaymentSystem = paySystem
						})
						.WithElapsedTime(elapsed));
					break;
				// Unlike the FVC session start, the FVD session start sends the elapsed value as
				// given, with no correction for the age of the event.
				case FvdStartSessionEvent eventBase:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Start Session")
						.WithParameters(eventBase.Parameters)
						.WithElapsedTime(elapsed));
					break;
				case FvdCloseApplicationEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Close Application")
						.WithElapsedTime(elapsed), true, true);
					break;
				// IsValidLink is a nullable bool: null sends nothing but still counts as handled,
				// true is sent as 1 and false as 0.
				case AddUrlToDownloadEvent clickEvent:
					if (clickEvent.IsValidLink == null)
				{
					break;
				}
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Add link")
						.WithParameters(new {IsValidLink = (clickEvent.IsValidLink == true ? 1 : 0), Url = clickEvent.Url, VideoCount = clickEvent.VideoCount})
						.WithElapsedTime(elapsed));
					break;
				case StartDownloadEvent startEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Start video download")
						.WithParameters(new
						{
							Format = startEvent.Format,
							Size = startEvent.Size,
							Duration = startEvent.Duration,
							VideoQuality = startEvent.VideoQuality
						})
						.WithElapsedTime(elapsed));
					break;
				case FvdVideoDownloadEvent finishEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Video download")
						.WithParameters(new
						{
							Format = finishEvent.Format,
							Size = finishEvent.Size,
							Duration = finishEvent.Duration,
							VideoQuality = finishEvent.VideoQuality
						})
						.WithElapsedTime(elapsed));
					break;
				case StartPlaylistDownloadEvent startEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Start playlist download")
						.WithParameters(new
						{
							Format = startEvent.Format,
							Size = startEvent.Size,
							Duration = startEvent.Duration,
							VideoQuality = startEvent.VideoQuality,
							CountVideo = startEvent.CountVideo
						})
						.WithElapsedTime(elapsed));
					break;
				case StopPlaylistDownloadEvent finishEvent:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Playlist download")
						.WithParameters(new
						{
							Format = finishEvent.Format,
							Size = finishEvent.Size,
							Duration = finishEvent.Duration,
							VideoQuality = finishEvent.VideoQuality,
							CountVideo = finishEvent.CountVideo
						})
						.WithElapsedTime(elapsed));   
					break;
				// Only the pack name is sent, inside the same "Offer::" label format used by
				// ShowPackOfferEvent, with no Location or Features.
				case InfinitePackShowOfferEvent offerEvent:
					SendEvent(FunnelEventBuilder
						.Create(_userId, _sessionId, _application)
						.WithName("Show offer")
						.WithParameters(new {Label = $"Offer::{offerEvent.PackName}"})
						.WithElapsedTime(elapsed));
					break;
				// The two PayPal clicks send fixed values and differ only in Pack, OneYear or
				// Unlimited.
				case InfinitePackPayPalOneYearClickEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Execute command")
						.WithParameters(new
						{
							Label = "Click button::Infinite",
							PaymentSystem = "PP",
							Pack = "OneYear"
						})
						.WithElapsedTime(elapsed));
					break;
				case InfinitePackPayPalUnlimitedClickEvent _:
					SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
						.WithName("Execute command")
						.WithParameters(new
						{
							Label = "Click button::Infinite",
							PaymentSystem = "PP",
							Pack = "Unlimited"
						})
						.WithElapsedTime(elapsed));
					break;
				// Unmatched event types are left to the caller, which can tell from the false
				// result that this sender ignored them.
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Builds the Execute command parameters for a payment click. Label is "Click button::"
		/// plus the pack name, so "Gold" gives "Click button::Gold"; Location and PaymentSessionId
		/// are added only when they have a value.
		/// </summary>
		private object CreateParameters(ClickPaymentButtonEvent clickPaymentButtonEvent)
		{
			dynamic parameters = new ExpandoObject();
			parameters.Label = $"Click button::{clickPaymentButtonEvent.PackName}";
			parameters.PaymentSystem = clickPaymentButtonEvent.PaymentSystem;
			parameters.Pack = clickPaymentButtonEvent.OfferType;
			parameters.Features = clickPaymentButtonEvent.Features;
			if (clickPaymentButtonEvent.Location != null)
			{
				parameters.Location = clickPaymentButtonEvent.Location;
			}

			// PaymentSessionId is included only when ParamId differs from Guid.Empty, and is sent
			// as the Guid's string form.
			if (clickPaymentButtonEvent.ParamId != Guid.Empty)
			{
				parameters.PaymentSessionId = clickPaymentButtonEvent.ParamId.ToString();
			}

			return parameters;
		}

		/// <summary>
		/// Maps each main-window event type to a click label and, for a few types, a parameter
		/// object, then sends one Click event. Types without a case return early and send nothing.
		/// </summary>
		private void SendMainWindowEvent(BaseEvent @event, long elapsed)
		{
			string label;
			// Stays null for every case except Promotion and the bottom bar buttons, so most
			// main-window clicks carry no parameters.
			object parameters = null;
			switch (@event)
			{
				case MenuFile menuFile:
					label = "MenuFile";
					break;
				case MenuFile.AddVideo _:
					label = "MenuFileAddVideo";
					break;
				case MenuFile.AddAudio _:
					label = "MenuFileAddAudio";
					break;
				case MenuFile.AddDvd _:
					label = "MenuFileAddDVD";
					break;
				case MenuFile.AddPhoto _:
					label = "MenuFileAddPhoto";
					break;
				case MenuFile.SaveProject _:
					label = "MenuFileSaveProject";
					break;
				case MenuFile.LoadProject _:
					label = "MenuFileLoadProject";
					break;
				case MenuFile.Options _:
					label = "MenuFileOptions";
					break;
				case MenuFile.Exit _:
					label = "MenuFileExit";
					break;
				case MenuEdit menuEdit:
					label = "MenuEdit";
					break;
				case MenuEdit.Edit _:
					label = "MenuEditEdit";
					break;
				case MenuEdit.Paste _:
					label = "MenuEditPaste";
					break;
				case MenuEdit.Remove _:
					label = "MenuEditRemove";
					break;
				case MenuEdit.RemoveAll _:
					label = "MenuEditRemoveAll";
					break;
				case MenuConvert _:
					label = "MenuConvert";
					break;
				case MenuActivateKey _:
					label = "MenuActivateKey";
					break;
				case MenuHelp _:
					label = "MenuHelp";
					break;
				case MenuHelp.IntroVideo _:
					label = "MenuHelpIntroVideo";
					break;
				case MenuHelp.SupportedFormats _:
					label = "MenuHelpSupportedFormats";
					break;
				case MenuHelp.SupportedSites _:
					label = "MenuHelpSupportedSites";
					break;
				case MenuHelp.VersionHistory _:
					label = "MenuHelpVersionHistory";
					break;
				case MenuHelp.RemoveBranding _:
					label = "MenuHelpRemoveBranding";
					break;
				case MenuHelp.GetMegaPack _:
					label = "MenuHelpGetMegaPack";
					break;
				case MenuHelp.About _:
					label = "MenuHelpAbout";
					break;
				case MenuHelp.PaymentSettings _:
					label = "MenuPaymentSettings";
					break;
				case MenuDonate _:
					label = "MenuDonate";
					break;
				case PromotionPicture _:
					label = "MainWindowPromotionPicture";
					break;
				// The promotion type chooses the PromotionType value; some entries use their own
				// name and others a short code. A PromotionType not listed leaves parameters null,
				// so the click is still sent but with no parameters.
				case Promotion promotion:
					label = "MainWindowPromotion";

					switch (promotion.Type)
					{
						case PromotionType.MegaPack:
							parameters = new {PromotionType = "MegaPack"};
							break;
						case PromotionType.GoldPack:
							parameters = new { PromotionType = "GoldPack" };
							break;
						case PromotionType.SubtitlesPack:
							parameters = new { PromotionType = "SubtitlesPack" };
							break;
						case PromotionType.SuperSale:
							parameters = new {PromotionType = "SuperSale"};
							break;
						case PromotionType.VideoDownloader:
							parameters = new {PromotionType = "FVD"};
							break;
						case PromotionType.AudioConverter:
							parameters = new {PromotionType = "FAC"};
							break;
						case PromotionType.YouTubeToMp3Boom:
							parameters = new {PromotionType = "FYB"};
							break;
						case PromotionType.MusicBox:
							parameters = new {PromotionType = "FMB"};
							break;
						case PromotionType.SocialFacebook:
							parameters = new {PromotionType = "SocialFacebook"};
							break;
						case PromotionType.SocialYoutube:
							parameters = new {PromotionType = "SocialYoutube"};
							break;
					}
					break;
				case TopButtons.AddVideo _:
					label = "MainWindowAddVideo";
					break;
				case TopButtons.AddAudio _:
					label = "MainWindowAddAudio";
					break;
				case TopButtons.AddDvd _:
					label = "MainWindowAddDVD";
					break;
				case TopButtons.AddPhoto _:
					label = "MainWindowAddPhoto";
					break;
				case TopButtons.PasteUrl _:
					label = "MainWindowPasteURL";
					break;
				case TopButtons.DravotoCom _:
					label = "MainWindowDravotoCom";
					break;
				case BottomButtonsBar.FormatClick clickEvent:
					label = "MainWindowToFormat";
					parameters = new {Format = clickEvent.Format};
					break;
				case BottomButtonsBar.AddToFavorites favoritesEvent:
					label = "MainWindowAddFormatToFavorites";
					parameters = new {Format = favoritesEvent.Format};
					break;
				// Both scroll buttons share the label MainWindowScroll and are told apart only by
				// the Direction parameter.
				case BottomButtonsBar.LeftScrollButton scrollButton:
					label = "MainWindowScroll";
					parameters = new {Direction = scrollButton.Direction};
					break;
				case BottomButtonsBar.RightScrollButton scrollButton:
					label = "MainWindowScroll";
					parameters = new {Direction = scrollButton.Direction};
					break;
				default:
					return;
			}

			SendEvent(FunnelEventBuilder.Create(_userId, _sessionId, _application)
				.WithName("Click")
				.WithLabel(label)
				.WithParameters(parameters)
				.WithElapsedTime(elapsed));
		}

		/// <summary>
		/// The single route to the HTTP sender. Both flags default to false and are forwarded
		/// unchanged; only the open, close and crash cases set them. Callers pass a finished
		/// builder here, relying on its conversion to FunnelEvent.
		/// </summary>
		private void SendEvent(FunnelEvent @event, bool sendRightNow = false, bool sendSynchronously = false)
		{
			_accumulativeHttpSender.Send(@event, sendRightNow, sendSynchronously);
		}

		/// <summary>
		/// Concatenates the declaring type's name with the type's own name, so a nested type
		/// Outer.Inner gives "OuterInner"; a top-level type has no declaring type, and only its own
		/// name is used.
		/// </summary>
		private string CreateNameByType(object obj)
		{
			var type = obj.GetType();
			return (type.DeclaringType?.Name ?? string.Empty) + type.Name;
		}

		/// <summary>
		/// Sends an event at most once per unique key for the life of this instance. The key is
		/// recorded only after SendEvent returns, so if sending throws, the key is not stored and a
		/// later event with that key is tried again.
		/// </summary>
		private void SendFunnelEventOnce(IUniqueKeyEvent uniqueEvent, FunnelEventBuilder funnelEventBuilder)
		{
			var hash = uniqueEvent.UniqueKey;
			if (_eventHashes.Contains(hash))
			{
				return;
			}

			SendEvent(funnelEventBuilder);
			_eventHashes.Add(hash);
		}
	}
}
