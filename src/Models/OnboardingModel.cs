/*
 * One onboarding slide: a title, body text and an image resource name.
 */
namespace Renrator.Models
{
    public class OnboardingModel
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string ImageUrl { get; set; }
    }
}
