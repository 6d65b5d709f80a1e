/*
 * Splination's AxisTypeEnum lacks Y and is a separate type from GSD.Roads.AxisTypeEnum.
 */
namespace GSD.Roads.Splination {
	public enum AxisTypeEnum { X, Z };

	public enum CollisionTypeEnum { None, SimpleMeshTriangle, SimpleMeshTrapezoid, MeshCollision, BoxCollision };

	public enum RepeatUVTypeEnum { None, X, Y };
}
