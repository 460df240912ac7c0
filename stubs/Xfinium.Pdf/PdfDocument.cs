// Stand-in for the Xfinium.Pdf library (not served): documents, document information and pages.
// Only the members the PDF code calls; the work is handed on to PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Pdf.IO;
using SharpDocument = PdfSharp.Pdf.PdfDocument;
using SharpInformation = PdfSharp.Pdf.PdfDocumentInformation;

namespace Xfinium.Pdf
{
    /// <summary>Base of the flow and the fixed document.</summary>
    public abstract class PdfDocument
    {
        public PdfDocumentInformation DocumentInformation { get; set; }

        public abstract void Save(Stream stream);
    }

    /// <summary>The document's /Info entries. A string that is not set is null.</summary>
    public class PdfDocumentInformation
    {
        public string Author { get; set; }
        public string Creator { get; set; }
        public string Producer { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ModifyDate { get; set; }

        internal void WriteTo(SharpInformation info)
        {
            if (Author != null) info.Author = Author;
            if (Creator != null) info.Creator = Creator;
            if (Title != null) info.Title = Title;
            if (Subject != null) info.Subject = Subject;
            // PDFsharp names itself as the producer; a given producer is kept as the raw entry.
            if (Producer != null) info.Elements.SetString("/Producer", Producer);
            info.CreationDate = CreationDate;
            info.ModificationDate = ModifyDate;
        }

        internal static PdfDocumentInformation ReadFrom(SharpInformation info)
        {
            string Read(string key) => info.Elements.ContainsKey(key) ? info.Elements.GetString(key) : null;

            return new PdfDocumentInformation
            {
                Author = Read("/Author"),
                Creator = Read("/Creator"),
                Producer = Read("/Producer"),
                Title = Read("/Title"),
                Subject = Read("/Subject"),
                CreationDate = info.CreationDate,
                ModifyDate = info.ModificationDate
            };
        }
    }

    /// <summary>An existing PDF opened for reading and changing.</summary>
    public class PdfFixedDocument : PdfDocument
    {
        private readonly SharpDocument _document;

        public PdfFixedDocument(Stream stream)
        {
            // PDFsharp dates a document opened for changing as modified now, so the information is
            // read from a read-only opening first.
            long start = stream.Position;
            using (var readOnly = PdfReader.Open(stream, PdfDocumentOpenMode.ReadOnly))
                DocumentInformation = PdfDocumentInformation.ReadFrom(readOnly.Info);
            stream.Position = start;
            _document = PdfReader.Open(stream, PdfDocumentOpenMode.Modify);
            var pages = new List<PdfPage>();
            foreach (var page in _document.Pages)
                pages.Add(new PdfPage(page));
            Pages = new PdfPageCollection(pages);
        }

        public PdfPageCollection Pages { get; }

        public override void Save(Stream stream)
        {
            _document.Save(stream, false);
        }
    }

    public class PdfPage
    {
        internal PdfPage(PdfSharp.Pdf.PdfPage page)
        {
            Page = page;
        }

        internal PdfSharp.Pdf.PdfPage Page { get; }
    }

    public class PdfPageCollection
    {
        private readonly IReadOnlyList<PdfPage> _pages;

        internal PdfPageCollection(IReadOnlyList<PdfPage> pages)
        {
            _pages = pages;
        }

        public int Count => _pages.Count;

        public PdfPage this[int index] => _pages[index];
    }
}
