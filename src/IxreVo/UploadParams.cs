using System;
using System.Xml.Serialization;



namespace IxreVo
{
    /// <summary>
    /// Upload request for a file or signature, with the record it attaches to and the forms to
    /// print with it.
    /// </summary>
    public class UploadParams
    {
        public byte[] DataArray { get; set; }
        public string Extension { get; set; }
        public string ItemName { get; set; }
        public string RepositoryID { get; set; }
        public long ItemID { get; set; }
        public long HeaderID { get; set; }
        public string RecordKey { get; set; }
        public AppMode CurrentMode { get; set; }
        public bool IsSignature { get; set; }
        public bool IsDocumentUpload { get; set; }
        public string DocumentDescrip { get; set; }
        /// <summary>
        /// Selects the forms to print with the upload; each flag is independent.
        /// </summary>
        public PrintWith PrintWith { get; set; }
    }

    /// <summary>
    /// Object that defines which forms can be attached on the system
    /// </summary>
    public class PrintWith
    {
        /// <summary>
        /// Defines if the system should or should not include the traveler in our report
        /// </summary>
        public bool Trav { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the work order in our report
        /// </summary>
        public bool WO { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the Acknowledgment in our report
        /// </summary>
        public bool Ack { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the Quote in our report
        /// </summary>
        public bool Quote { get; set; }

        /// <summary>
        /// No comment describes this flag; its use is defined by the code that reads it.
        /// </summary>
        public bool DT { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the purchase order in our report
        /// </summary>
        public bool PO { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the Certification in our report
        /// </summary>
        public bool Cert { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the request for quote in our report
        /// </summary>
        public bool RFQ { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the Invoice in our report
        /// </summary>
        public bool Invoice { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the corrective action request in our report
        /// </summary>
        public bool CAR { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the Non-Conformance form in our report
        /// </summary>
        public bool NC { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the Return Authorization in our report
        /// </summary>
        public bool ReturnAuth { get; set; }

        /// <summary>
        /// As with DT, only the flag itself is defined here.
        /// </summary>
        public bool IT { get; set; }

        public bool IR { get; set; }

        /// <summary>
        /// Defines if the system should or should not include the Inspection form in our report
        /// </summary>
        public bool Inspection { get; set; }

        /// <summary>
        /// As with DT, only the flag itself is defined here.
        /// </summary>
        public bool OT { get; set; }

        /// <summary>
        /// Defines if the system should or should not call the packing list option in our report
        /// </summary>
        public bool PackingList { get; set; }

        /// <summary>
        /// Defines if the system should or should not call the pick list option in our report
        /// </summary>
        public bool PickList { get; set; }

        /// <summary>
        /// Defines if the system should or should not call the preventive actions option in our report
        /// </summary>
        public bool PreventativeAction { get; set; }

        /// <summary>
        /// Defines if the system should or should not call the receiver option in our report
        /// </summary>
        public bool Receiver { get; set; }

        /// <summary>
        /// As with DT, only the flag itself is defined here.
        /// </summary>
        public bool SJT { get; set; }

        /// <summary>
        /// Defines if the system should or should not call the vendor pick list option in our report
        /// </summary>
        public bool VPL { get; set; }

        /// <summary>
        /// Defines if the system should or should not call the request quotation form option in our report
        /// </summary>
        public bool VRFQ { get; set; }
        /// <summary>
        /// Defines if the system should or should not call the vendor return option in our report
        /// </summary>
        public bool VendorReturn { get; set; }

    }
}
