/// <summary>
/// Single device requirement for an asset bundle: the only kind, kMinRAM, passes when
/// Framework.GetMemorySize() is at least value times 1024 * 1024, and a value that fails to parse
/// is treated as 0.
/// </summary>
[System.Serializable]
public class AssetBundleRequirement
{
    public enum RequirementType
    {
        kMinRAM = 0
    }

    public RequirementType                  type;
    public string                           value;


    public AssetBundleRequirement()
    {
        type = RequirementType.kMinRAM;
        value = "0";
    }

    public bool IsSupported()
    {
        switch (type)
        {
            case RequirementType.kMinRAM:
                long sizeInGB = 0;
                long.TryParse(value, out sizeInGB);
                // The product is computed as long, so value 2 compares against 2097152 without int
                // overflow.
                return galrerel.Framework.GetMemorySize() >= (sizeInGB * 1024 * 1024L);

            default:
                return true;
        }
    }
}
