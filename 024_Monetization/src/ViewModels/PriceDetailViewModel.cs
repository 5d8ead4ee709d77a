/*
 * Holds a plain title, description and price; IsDescriptionVisibility is true only for a non-empty
 * description and raises no change notification.
 */
namespace Monetization.ViewModels
{
    public class PriceDetailViewModel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Price { get; set; }
        
        public bool IsDescriptionVisibility => !string.IsNullOrEmpty(Description);
    }
}
