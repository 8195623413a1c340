/*
 * Derives a short name, an extension and a file kind from a backslash-separated file path.
 * OrderFile and PartFile add order or part identifiers. Each getter throws on a null FileName.
 */
using System;

namespace IxreVo
{
    public class ShopFile
    {
        public string FileName { get; set; }

        public string ShortFileName
        {
            get
            {
                // For "C:\docs\plan.v2.pdf" the last segment is "plan.v2.pdf", and the text before
                // its first dot gives "plan".
                string[] pathParts = this.FileName.Split(new char[] { '\\' });
                return pathParts[pathParts.Length - 1].Split(new char[] { '.' })[0];
            }
        }
        public string Extension
        {
            get
            {
                // This splits the whole path on dots, so "plan.v2.pdf" gives "PDF", but a path
                // without a dot in the file name can return part of a folder name.
                var split = FileName.Split(new char[] { '.' });
                return split[split.Length - 1].ToUpper();
            }
        }
        public FileType Type
        {
            get
            {
                var split = FileName.Split(new char[] { '.' });

                string ext = split[split.Length - 1].ToLower();

                // Matches by substring, so an extension such as "pdfx" also counts as PDF.
                if (ext.Contains("pdf"))
                    return FileType.PDF;
                else if (ext.Contains("jpeg") | ext.Contains("jpg") | ext.Contains("png"))
                    return FileType.Image;
                return FileType.Unsupported;

            }
        }

        public bool IsSupported { get => this.Type != FileType.Unsupported; }

        public string DocNumber { get; set; }

        public DateTime? RevisionDate { get; set; }

        public int? RepositoryID { get; set; }

        public string Descrip { get; set; }

        public ShopFile()
        {
        }
    }

    public class OrderFile : ShopFile
    {
        public string OrderNo { get; set; }

        public short? ItemNo { get; set; }

        public OrderFile() : base()
        {
        }
    }

    public class PartFile : ShopFile
    {
        public string PartNo { get; set; }
        public PartFile() : base()
        {
        }
    }
}
