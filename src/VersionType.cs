/// <summary>
/// Which version list a file's version is looked up in: an asset bundle or a config file.
/// </summary>
public enum VersionType
{
    Bundle,
    Config,
}
