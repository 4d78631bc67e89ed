/// <summary>
/// Where an artifact is kept, by the artifact config's position number. Artifacts in the
/// department store are on sale, not held, so they show nowhere on the map.
/// </summary>
public enum ArtifactPosition
{
    DepartmentStore = 1,
}
