namespace SeldaVio.MFR.Props
{
    /// <summary>
    /// This property group is used to show problematic properties that are
    /// no longer recognized by the application (because they were removed in new version).
    /// </summary>
    public class ErrorPG : PropertyGroup
    {

        protected override void onInit()
        {
            // nothing
        }

        public override void OnPreviewStarted()
        {
            // nothing
        }

        public override object GetInitialValue(string pPropertyKey)
        {
            // Always null. PropStatus then shows it through GetValueDisplayText instead of as an
            // error.
            return null; // Something bad someone call this property group
        }

        public override object GetValue(string PropertyKey)
        {
            return null; // Something bad someone call this property group
        }

        public override void SetValue(string PropertyKey, object Value)
        {
            // nothing
        }

        public override void Apply()
        {
            // nothing
        }
    }
}
