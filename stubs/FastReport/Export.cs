// 替身：报表引擎 FastReport .NET 的导出部分；PDFExport 把准备好的文本页写成 PDF。
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FastReport.Export
{
    public abstract class ExportBase
    {
        /// <summary>
        /// The stub makes Export internal and abstract, whereas in FastReport Export(Report,
        /// Stream) is a public method of ExportBase.
        /// </summary>
        internal abstract void Export(Report report, Stream stream);
    }
}

namespace FastReport.Export.Pdf
{
    public class PDFExport : FastReport.Export.ExportBase
    {
        private const int LinesPerPage = 50;

        /// <summary>
        /// The stub writes only the text lines of each page, 50 per PDF page, unlike FastReport's
        /// PDFExport, which renders every report object with its layout.
        /// </summary>
        internal override void Export(Report report, Stream stream)
        {
            // 每页一个内容流；Latin-1 以外的字符写作 '?'
            List<string> contents = new List<string>();
            foreach (List<string> page in report.Pages)
            {
                for (int first = 0; first == 0 || first < page.Count; first += LinesPerPage)
                {
                    StringBuilder text = new StringBuilder("BT /F1 10 Tf 40 800 Td 14 TL\n");
                    for (int i = first; i < page.Count && i < first + LinesPerPage; i++)
                        text.Append("(" + page[i].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '\n");
                    contents.Add(text.Append("ET").ToString());
                }
            }

            List<string> objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < contents.Count; i++)
                kids.Append((4 + 2 * i) + " 0 R ");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + contents.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < contents.Count; i++)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + Latin1(contents[i]).Length + " >>\nstream\n" + contents[i] + "\nendstream");
            }

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            byte[] bytes = Latin1(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static byte[] Latin1(string text)
        {
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
                bytes[i] = text[i] < 256 ? (byte)text[i] : (byte)'?';
            return bytes;
        }
    }
}
