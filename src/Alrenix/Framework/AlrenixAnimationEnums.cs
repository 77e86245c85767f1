namespace Alrenix.Framework {
	public enum ToOrFrom { TO, FROM }
	/// <summary>Shader colour properties by name; Other uses the materialId typed in.</summary>
	public enum MaterialColorName { _Color, _TintColor, _EmissionColor, Other }
	public enum AnimationType { Position, Scale, Rotation, Color }
	public enum AnimationPositionType { Force, ForceWithCurve, PointToPoint, Point, ObjectWithOffset, UI_PointToPoint, UI_Point }
	public enum AnimationColorType { ColorShift, Fade, HueShift }
	public enum AnimationColorShiftType { Material, Text, Image }
	public enum LoopType { Restart, Reverse }
}
