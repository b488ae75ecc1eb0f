namespace ReqRespTagDetails.Models
{
    /// <summary>
    /// The caller's JSON request: tag id, TID and vehicle registration number.
    /// </summary>
    public class RequestEntity
    {
        public string TagId { get; set; }

        public string TID { get; set; }

        public string VehRegNo { get; set; }
    }
}
