/*
 * Pairs a device element with a 3D placement. It stores the placement's object id and a
 * two-decimal position so the data can be carried together.
 */
namespace Telsarel.Interface.WMC.Eplan {
    #region

    using System;
    using global::Eplan.EplApi.DataModel.E3D;
    using CabinetAnalyzer.ModelStructure;

    #endregion

    public class Placement3DInfo {
        public DeviceElement DeviceElement { get; set; }

        public string ObjectId { get; set; }

        public Placement3D Placement3D { get; set; }

        public double Position { get; set; }

        public bool IsAccessories { get; set; }

        public Placement3DInfo(DeviceElement deviceElement, Placement3D placement3D, double position, bool isAcessories) {
            IsAccessories = isAcessories;
            DeviceElement = deviceElement;
            Placement3D = placement3D;
            // The object id is derived once from the placement here. It is not refreshed if
            // Placement3D is later reassigned.
            ObjectId = CabinetAnalyzer.Utils.P8Utils.GetObjectId(placement3D);
            // Position is rounded to two decimals, so 10.4567 is stored as 10.46.
            Position = Math.Round(position, 2);
        }
    }
}
