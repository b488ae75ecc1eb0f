namespace ReqRespTagDetails.Models
{
    /// <summary>
    /// Placeholder for an error code and reason; the controller only constructs it.
    /// </summary>
    public class RespErrorModels
    {
    }
}
