/// <summary>
/// Terrain fill modes, edge directions (None is 100) and a path interface with Build.
/// </summary>
public enum Ferr2DT_FillMode {
	Closed,
	Skirt,
	None,
	InvertedClosed,
	FillOnlyClosed,
	FillOnlySkirt
}

public enum Ferr2DT_TerrainDirection {
	Top = 0,
	Left = 1,
	Right = 2,
	Bottom = 3,
	None = 100
}

public interface Ferr2D_IPath {
	void Build(bool aFullRebuild);
}
