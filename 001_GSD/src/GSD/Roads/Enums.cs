/*
 * Plain option sets for road building, covering axes, end caps, railings, divider styles, sign
 * placement and update scope; no logic lives here.
 */
namespace GSD.Roads {

	public enum AxisTypeEnum { X, Y, Z };
	
	public enum EndCapTypeEnum { None, WBeam, Barrels3Static, Barrels3Rigid, Barrels7Static, Barrels7Rigid };
	public enum RailingSubTypeEnum { Both, Left, Right };
	public enum RailingTypeEnum { None, Generic1, Generic2, K_Rail, WBeam };
	public enum RoadUpdateTypeEnum { Full, Intersection, Railing, CenterDivider, Bridges };
	
	public enum SignPlacementSubTypeEnum { Center, Left, Right };
	public enum CenterDividerTypeEnum { None, K_Rail, KRail_Blinds, Wire, Markers };
}
