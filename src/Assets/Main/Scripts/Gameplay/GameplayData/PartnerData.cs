/*
 * Keeps the partner list for the current run in a shared instance and starts or stops partner
 * effects by calling Initialize or Terminate on each entry, in list order.
 */
using System.Collections.Generic;
using CalveDex.Managers;

public class CurrentRunPartnerData
{
    static CurrentRunPartnerData _instance = new CurrentRunPartnerData();
    public List<PartnerData> PartnerDatas = new List<PartnerData>();

    public static CurrentRunPartnerData Get()
    {
        return _instance;
    }
    
    public void InitializePartnerEffects()
    {
        foreach (var partnerData in PartnerDatas)
        {
            partnerData.Initialize();
        }
    }
    
    public void TerminatePartnerEffects()
    {
        foreach (var partnerData in PartnerDatas)
        {
            partnerData.Terminate();
        }
    }
    
    /// <summary>
    /// Only swaps the instance; it does not call Terminate on the old partners.
    /// </summary>
    public static void Clear()
    {
        _instance = new CurrentRunPartnerData();
    }
}
