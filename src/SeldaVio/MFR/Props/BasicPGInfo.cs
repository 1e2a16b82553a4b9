using System;

namespace SeldaVio.MFR.Props
{
    /// <summary>
    /// The "Basic" group: the item's full path, the property a rename changes.
    /// </summary>
    public class BasicPGInfo : PropGroupInfo
    {
        public override void Init()
        {
            ID = "Basic";
            Name = "Basic";
            PropInfos = new PropInfo[] { new PropInfo("FullPath", "Full Path", "Basic", 300, true, false) };
        }

        public override PropertyGroup CreatePropertyGroup()
        {
            return new BasicPG();
        }
    }
}
