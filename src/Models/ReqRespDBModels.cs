namespace ReqRespTagDetails.Models
{
    /// <summary>
    /// Placeholder for the stored request and response; the controller only constructs it.
    /// </summary>
    public class ReqRespDBModels
    {
    }
}
