/*
 * Holds one "address=value:status" item from a reply, as split by Utility.FormatResponse.
 */
namespace QUALEDOR.Utility
{
    public class ResponseFormat
    {
        public string Address { get; set; }
        public string Value { get; set; }
        public bool Status { get; set; }
    }
}
