/*
 * Controls how often the subtitles pack page appears and what happens when its install is chosen.
 * The page is offered only to non-business users without a valid subtitles pack license, and only
 * while the stored shown count in Options is below the limit. Show and UnShow move that count up
 * and down.
 */
using System.Collections.Generic;
using ConverterCommon.Models;
using Dravoto.Windows.Extensions;
using GAnalytics.Parameters;
using VideoConverter.Tools;
using Common;
using Common.Statistics;
using ConverterCommon.Statistics;

namespace VideoConverter.ViewModels.Packs.Advertising
{
	public class SubtitlesPackPageViewModel : PackPageViewModelBase
	{
		public SubtitlesPackPageViewModel()
			: base(new List<string> {MiroVia.MsgTextEditSubtitlesEasyWay, MiroVia.MsgTextEditSubtitlesSizeAndFont})
		{
		}

		#region Public methods

		/// <summary>
		/// With a limit of 2, counts 0 and 1 pass NeedToShow, and the page stops appearing once two
		/// displays are counted.
		/// </summary>
		private const int _maxShowTimes = 2;

		public override bool NeedToShow()
		{
			return ConverterCommon.BusinessChecker.IsNotBusiness && 
				!Options.Instance.SubtitlesPackLicenseChecker.IsLicenseValid() && 
				Options.Instance.SubtitlesPackAlreadyShownTimes < _maxShowTimes;
		}

		public override void Show()
		{
			Options.Instance.SubtitlesPackAlreadyShownTimes++;
		}

		public override void UnShow()
		{
			// Reverses one Show increment, so a display that is taken back does not use up one of
			// the two allowed.
			Options.Instance.SubtitlesPackAlreadyShownTimes--;
		}

		#endregion

		#region Private methods

		protected override void Install()
		{
			// The message records the shown count at the time of the install click.
			StatisticsCollector collector =
				new StatisticsCollectorBuilder().WithStatisticsSender(StatisticsSenders.Instance.Advertising)
					.SetAdvertisingFields("SubtitlesPack", Options.Instance.SubtitlesPackAlreadyShownTimes).GetCollector();
			collector.SendMessage();

			SubtitlesPack.Install(null);

			OnUpdateAdvertising();
		}

		protected override void LearnMore()
		{
			SubtitlesPack.LearnMore();
		}

		#endregion
	}
}
