/*
 * Reply carrying activated packs, a status string and an error message.
 */
using System.Collections.Generic;

namespace MigrationTool.DataAccessLayer
{
    public class Response
    {
        public List<Pack> ActivatedPacks { get; set; }
        public string Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}
