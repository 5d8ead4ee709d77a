/*
 * Analytics event types for the in-app purchase flow: IE version, warm-up, loading start, success,
 * failure, caught errors, close, showing checkout, and opening checkout in a browser or during
 * loading. Each nested event copies its constructor arguments into properties. Most properties are
 * get-only, but OpenCheckoutInBrowserEvent.Features and CatchErrorEvent.PackName have public
 * setters and can change after creation. Similar data is named and typed differently across
 * events.
 */
using System;

namespace Analytics.Events.FVC.SplitTests
{
	public class FvcInApp
	{
		public class InternetExplorerVersionEvent : IEvent
		{
			/// <summary>
			/// There is no null check, so a null Version argument is stored as given.
			/// </summary>
			public InternetExplorerVersionEvent(Version version) => Version = version;

			public Version Version { get; }
		}

		public class WarmupFinishedEvent : IEvent
		{
			public WarmupFinishedEvent(int loadingTimeInSeconds) => LoadingTimeInSeconds = loadingTimeInSeconds;

			public int LoadingTimeInSeconds { get; }
		}

		public class StartLoadingEvent : IEvent
		{
			public StartLoadingEvent(string packName, string paymentSystemTwoLetters, string offerType,
				string purchaseFormSource)
			{
				PackName = packName;
				PaymentSystemTwoLetters = paymentSystemTwoLetters;
				OfferType = offerType;
				// The purchaseFormSource argument is stored as Location, the same name
				// ShowCheckoutEvent uses for its location.
				Location = purchaseFormSource;
			}

			public string PackName { get; }
			public string PaymentSystemTwoLetters { get; }
			public string OfferType { get; }
			public string Location { get; }
		}

		public class SuccessLoadingEvent : IEvent
		{
			public SuccessLoadingEvent(string packName, int loadingTimeInSeconds)
			{
				PackName = packName;
				LoadingTimeInSeconds = loadingTimeInSeconds;
			}

			public string PackName { get; }
			public int LoadingTimeInSeconds { get; }
		}

		public class CloseEvent : IEvent
		{
			public CloseEvent(
				bool duringLoading, long durationInMilliseconds, string packName, string offerType,
				string paymentSystem, string paymentSessionId, string purchaseFormSource)
			{
				DuringLoading = duringLoading;
				// This duration is a long in milliseconds, while WarmupFinishedEvent and
				// SuccessLoadingEvent report whole seconds as an int.
				DurationInMilliseconds = durationInMilliseconds;
				PackName = packName;
				OfferType = offerType;
				PaymentSystem = paymentSystem;
				PaymentSessionId = paymentSessionId;
				PurchaseFormSource = purchaseFormSource;
			}


			public bool DuringLoading { get; }
			public long DurationInMilliseconds { get; }
			public string PackName { get; }
			public string OfferType { get; }
			public string PaymentSystem { get; }
			/// <summary>
			/// The session id is kept as a string here, unlike the Guid that ShowCheckoutEvent
			/// uses.
			/// </summary>
			public string PaymentSessionId { get; }
			public string PurchaseFormSource { get; }
		}

		public class OpenCheckoutInBrowserEvent : IEvent
		{
			/// <summary>
			/// Features falls back to "default" when omitted, so new
			/// OpenCheckoutInBrowserEvent(true) yields AfterInApp true and Features "default". Its
			/// setter lets callers replace it later.
			/// </summary>
			public OpenCheckoutInBrowserEvent(bool afterInApp, string features = "default")
			{
				AfterInApp = afterInApp;
				Features = features;
			}

			public bool AfterInApp { get; }
			public string Features { get; set; }
		}

		public class OpenCheckoutDuringLoadingEvent : IEvent
		{
			public OpenCheckoutDuringLoadingEvent(
				string product, string offerType, string source, string paymentSystem)
			{
				Product = product;
				OfferType = offerType;
				Source = source;
				PaymentSystem = paymentSystem;
			}

			public string Product { get; }

			public string OfferType { get; }

			public string Source { get; }

			public string PaymentSystem { get; }
		}

		public class FailureLoadingEvent : IEvent
		{
			public FailureLoadingEvent(string packName)
			{
				PackName = packName;
			}

			public string PackName { get; }
		}

		public class CatchErrorEvent : IEvent
		{
			public CatchErrorEvent(string packName, string errorMessage)
			{
				PackName = packName;
				ErrorMessage = errorMessage;
			}

			/// <summary>
			/// PackName has a public setter and can be overwritten after construction, while
			/// ErrorMessage stays fixed.
			/// </summary>
			public string PackName { get; set; }
			public string ErrorMessage { get; }
		}
		
		public class ShowCheckoutEvent : IEvent
		{
			public string PackType { get; }
			public string OfferType { get; }
			public string Location { get; }
			public Guid PaymentSessionId { get; }
			public string PaymentSystemTwoLetters { get; }

			public ShowCheckoutEvent(string packType, string offerType, string location, 
				Guid paymentSessionId, string paymentSystemTwoLetters)
			{
				PackType = packType;
				OfferType = offerType;
				Location = location;
				PaymentSessionId = paymentSessionId;
				PaymentSystemTwoLetters = paymentSystemTwoLetters;
			}
		}
	}
}
