/*
 * Plain data holder for one feature toggle's name, description and on/off state.
 */
namespace DALSALIN.Mobile.FeatureToggle
{
    public class Feature
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
    }
}
