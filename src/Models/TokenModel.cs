/*
 * JSON body of the token post; the lowercase property name becomes the JSON key.
 */
namespace Renrator.Models
{
    public class TokenModel
    {
        public string token { get; set; }
    }
}
