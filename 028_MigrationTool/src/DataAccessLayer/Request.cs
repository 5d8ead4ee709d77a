/*
 * Describes the local install: installation time, activated packs, and the creation time of the
 * converter folder.
 */
using System;
using System.Collections.Generic;

namespace MigrationTool.DataAccessLayer
{
    public class Request
    {
        public DateTime? InstallationTimestamp { get; set; }
        public IList<Pack> ActivatedPacks { get; set; }
        public DateTime? VideoConverterFolderCreationTimestamp { get; set; }
    }
}
