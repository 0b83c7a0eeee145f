/*
 * Maps a file extension to a MIME content type through one shared table. The constructor fills a
 * dictionary keyed by lowercase extensions without a leading dot, plus a wildcard key that holds
 * the fallback type. Callers reach the table through the singleton Instance and read it with the
 * string indexer. The indexer strips one dot, lowercases the input and falls back to the wildcard
 * entry when the extension is unknown. The table is written only in the constructor, so every
 * later use is a read.
 */
using System;
using System.Collections.Generic;

namespace Obrovio.Common {
/// <summary>
/// Deriving from Singleton&lt;MimeMapper&gt; means the base constructor runs before this
/// constructor's body. If an instance already exists by then, a direct new MimeMapper() throws
/// before any table is built, so callers are expected to use MimeMapper.Instance.
/// </summary>
public class MimeMapper : Singleton<MimeMapper> {
        /// <summary>
        /// Extension-to-type table whose keys are lowercase with no leading dot, the form the
        /// indexer normalizes its input into. The dictionary uses the default case-sensitive string
        /// comparer, so the lowercasing in the indexer is what makes lookups case-insensitive.
        /// </summary>
        private Dictionary<string, string> mime;
        /// <summary>
        /// Key of the fallback entry; it is stored like any extension, so a lookup of "*" also
        /// returns the fallback type.
        /// </summary>
        private const string C_DefaultExt = "*";
        /// <summary>
        /// Type served for unknown extensions; several binary extensions below are also mapped to
        /// it directly.
        /// </summary>
        private const string C_DefaultMime = "application/octet-stream";

        /// <summary>
        /// Public parameterless constructor, required by the new() constraint on Singleton&lt;T&gt;
        /// so that Instance can create the object.
        /// </summary>
        public MimeMapper()
            : base() {
            // The capacity is only an initial size; the dictionary grows on its own if more
            // entries are added than it reserves room for.
            mime = new Dictionary<string, string>(192);

            // The fallback goes in first under the wildcard key, so the indexer's last-resort
            // lookup always finds it. Dictionary.Add throws ArgumentException on a repeated key,
            // so each extension below may appear only once. A duplicate line would make
            // construction fail, and Instance would rethrow that failure wrapped in its own
            // exception.
            mime.Add(C_DefaultExt, C_DefaultMime);
            // Entries must be written in lowercase: one with capitals could never be matched,
            // because the indexer lowercases its input. A key that begins with a dot would only be
            // matched by input starting with two dots.
            mime.Add("323", "text/h323");
            mime.Add("acx", "application/internet-property-stream");
            mime.Add("ai", "application/postscript");
            mime.Add("aif", "audio/x-aiff");
            mime.Add("aifc", "audio/x-aiff");
            mime.Add("aiff", "audio/x-aiff");
            mime.Add("asf", "video/x-ms-asf");
            mime.Add("asr", "video/x-ms-asf");
            mime.Add("asx", "video/x-ms-asf");
            mime.Add("au", "audio/basic");
            mime.Add("avi", "video/x-msvideo");
            mime.Add("axs", "application/olescript");
            mime.Add("bas", "text/plain");
            mime.Add("bcpio", "application/x-bcpio");
            // Mapping an extension to the fallback gives the same lookup result as leaving it out,
            // because the indexer falls back to that same type for unknown extensions.
            mime.Add("bin", C_DefaultMime);
            mime.Add("bmp", "image/bmp");
            mime.Add("c", "text/plain");
            mime.Add("cat", "application/vnd.ms-pkiseccat");
            mime.Add("cdf", "application/x-cdf");
            mime.Add("cer", "application/x-x509-ca-cert");
            mime.Add("class", C_DefaultMime);
            mime.Add("clp", "application/x-msclip");
            mime.Add("cmx", "image/x-cmx");
            mime.Add("cod", "image/cis-cod");
            mime.Add("cpio", "application/x-cpio");
            mime.Add("crd", "application/x-mscardfile");
            mime.Add("crl", "application/pkix-crl");
            mime.Add("crt", "application/x-x509-ca-cert");
            mime.Add("csh", "application/x-csh");
            mime.Add("css", "text/css");
            mime.Add("csv", "text/csv");
            mime.Add("dcr", "application/x-director");
            mime.Add("der", "application/x-x509-ca-cert");
            mime.Add("dir", "application/x-director");
            mime.Add("dll", "application/x-msdownload");
            mime.Add("dms", C_DefaultMime);
            mime.Add("doc", "application/msword");
            mime.Add("dot", "application/msword");
            // Several extensions share one type here, so this table cannot map a type back to a
            // unique extension.
            mime.Add("docx", "application/msword");
            mime.Add("dvi", "application/x-dvi");
            mime.Add("dxr", "application/x-director");
            mime.Add("eml", "message/rfc822");
            mime.Add("eps", "application/postscript");
            mime.Add("etx", "text/x-setext");
            mime.Add("evy", "application/envoy");
            mime.Add("exe", C_DefaultMime);
            mime.Add("fif", "application/fractals");
            mime.Add("flr", "x-world/x-vrml");
            mime.Add("gif", "image/gif");
            mime.Add("gtar", "application/x-gtar");
            mime.Add("gz", "application/x-gzip");
            mime.Add("h", "text/plain");
            mime.Add("hdf", "application/x-hdf");
            mime.Add("hlp", "application/winhlp");
            mime.Add("hqx", "application/mac-binhex40");
            mime.Add("hta", "application/hta");
            mime.Add("htc", "text/x-component");
            mime.Add("htm", "text/html");
            mime.Add("html", "text/html");
            mime.Add("htt", "text/webviewhtml");
            mime.Add("ico", "image/x-icon");
            mime.Add("ief", "image/ief");
            mime.Add("iii", "application/x-iphone");
            mime.Add("ins", "application/x-internet-signup");
            mime.Add("isp", "application/x-internet-signup");
            mime.Add("jfif", "image/pipeg");
            mime.Add("jpe", "image/jpeg");
            mime.Add("jpeg", "image/jpeg");
            mime.Add("jpg", "image/jpeg");
            mime.Add("js", "application/javascript");
            mime.Add("latex", "application/x-latex");
            mime.Add("lha", C_DefaultMime);
            mime.Add("lsf", "video/x-la-asf");
            mime.Add("lsx", "video/x-la-asf");
            mime.Add("lzh", C_DefaultMime);
            mime.Add("m13", "application/x-msmediaview");
            mime.Add("m14", "application/x-msmediaview");
            mime.Add("m3u", "audio/x-mpegurl");
            mime.Add("man", "application/x-troff-man");
            mime.Add("mdb", "application/x-msaccess");
            mime.Add("me", "application/x-troff-me");
            mime.Add("mht", "message/rfc822");
            mime.Add("mhtml", "message/rfc822");
            mime.Add("mid", "audio/mid");
            mime.Add("mny", "application/x-msmoney");
            mime.Add("mov", "video/quicktime");
            mime.Add("movie", "video/x-sgi-movie");
            mime.Add("mp2", "video/mpeg");
            mime.Add("mp3", "audio/mpeg");
            mime.Add("mp4", "video/mp4");
            mime.Add("mpa", "video/mpeg");
            mime.Add("mpe", "video/mpeg");
            mime.Add("mpeg", "video/mpeg");
            mime.Add("mpg", "video/mpeg");
            mime.Add("mpp", "application/vnd.ms-project");
            mime.Add("mpv2", "video/mpeg");
            mime.Add("ms", "application/x-troff-ms");
            mime.Add("msg", "application/vnd.ms-outlook");
            mime.Add("mvb", "application/x-msmediaview");
            mime.Add("nc", "application/x-netcdf");
            mime.Add("nws", "message/rfc822");
            mime.Add("oda", "application/oda");
            mime.Add("p10", "application/pkcs10");
            mime.Add("p12", "application/x-pkcs12");
            mime.Add("p7b", "application/x-pkcs7-certificates");
            mime.Add("p7c", "application/x-pkcs7-mime");
            mime.Add("p7m", "application/x-pkcs7-mime");
            mime.Add("p7r", "application/x-pkcs7-certreqresp");
            mime.Add("p7s", "application/x-pkcs7-signature");
            mime.Add("pbm", "image/x-portable-bitmap");
            mime.Add("pdf", "application/pdf");
            mime.Add("pfx", "application/x-pkcs12");
            mime.Add("pgm", "image/x-portable-graymap");
            mime.Add("pko", "application/ynd.ms-pkipko");
            mime.Add("pma", "application/x-perfmon");
            mime.Add("pmc", "application/x-perfmon");
            mime.Add("pml", "application/x-perfmon");
            mime.Add("pmr", "application/x-perfmon");
            mime.Add("pmw", "application/x-perfmon");
            mime.Add("pnm", "image/x-portable-anymap");
            mime.Add("png", "image/png");
            mime.Add("pot", "application/vnd.ms-powerpoint");
            mime.Add("ppm", "image/x-portable-pixmap");
            mime.Add("pps", "application/vnd.ms-powerpoint");
            mime.Add("ppt", "application/vnd.ms-powerpoint");
            mime.Add("prf", "application/pics-rules");
            mime.Add("ps", "application/postscript");
            mime.Add("pub", "application/x-mspublisher");
            mime.Add("qt", "video/quicktime");
            mime.Add("ra", "audio/x-pn-realaudio");
            mime.Add("ram", "audio/x-pn-realaudio");
            mime.Add("ras", "image/x-cmu-raster");
            mime.Add("rgb", "image/x-rgb");
            mime.Add("rmi", "audio/mid");
            mime.Add("roff", "application/x-troff");
            mime.Add("rtf", "application/rtf");
            mime.Add("rtx", "text/richtext");
            mime.Add("scd", "application/x-msschedule");
            mime.Add("sct", "text/scriptlet");
            mime.Add("setpay", "application/set-payment-initiation");
            mime.Add("setreg", "application/set-registration-initiation");
            mime.Add("sh", "application/x-sh");
            mime.Add("shar", "application/x-shar");
            mime.Add("sit", "application/x-stuffit");
            mime.Add("snd", "audio/basic");
            mime.Add("spc", "application/x-pkcs7-certificates");
            mime.Add("spl", "application/futuresplash");
            mime.Add("src", "application/x-wais-source");
            mime.Add("sst", "application/vnd.ms-pkicertstore");
            mime.Add("stl", "application/vnd.ms-pkistl");
            mime.Add("stm", "text/html");
            mime.Add("sv4cpio", "application/x-sv4cpio");
            mime.Add("sv4crc", "application/x-sv4crc");
            mime.Add("svg", "image/svg+xml");
            mime.Add("swf", "application/x-shockwave-flash");
            mime.Add("t", "application/x-troff");
            mime.Add("tar", "application/x-tar");
            mime.Add("tcl", "application/x-tcl");
            mime.Add("tex", "application/x-tex");
            mime.Add("texi", "application/x-texinfo");
            mime.Add("texinfo", "application/x-texinfo");
            mime.Add("tgz", "application/x-compressed");
            mime.Add("tif", "image/tiff");
            mime.Add("tiff", "image/tiff");
            mime.Add("tr", "application/x-troff");
            mime.Add("trm", "application/x-msterminal");
            mime.Add("tsv", "text/tab-separated-values");
            mime.Add("txt", "text/plain");
            mime.Add("uls", "text/iuls");
            mime.Add("ustar", "application/x-ustar");
            mime.Add("vcf", "text/x-vcard");
            mime.Add("vrml", "x-world/x-vrml");
            mime.Add("wav", "audio/x-wav");
            mime.Add("wcm", "application/vnd.ms-works");
            mime.Add("wdb", "application/vnd.ms-works");
            mime.Add("wks", "application/vnd.ms-works");
            mime.Add("wmf", "application/x-msmetafile");
            mime.Add("wps", "application/vnd.ms-works");
            mime.Add("wri", "application/x-mswrite");
            mime.Add("wrl", "x-world/x-vrml");
            mime.Add("wrz", "x-world/x-vrml");
            mime.Add("xaf", "x-world/x-vrml");
            mime.Add("xbm", "image/x-xbitmap");
            mime.Add("xla", "application/vnd.ms-excel");
            mime.Add("xlc", "application/vnd.ms-excel");
            mime.Add("xlm", "application/vnd.ms-excel");
            mime.Add("xls", "application/vnd.ms-excel");
            mime.Add("xlt", "application/vnd.ms-excel");
            mime.Add("xlw", "application/vnd.ms-excel");
            mime.Add("xof", "x-world/x-vrml");
            mime.Add("xpm", "image/x-xpixmap");
            mime.Add("xwd", "image/x-xwindowdump");
            mime.Add("z", "application/x-compress");
            mime.Add("zip", "application/zip");
        }

        /// <summary>
        /// Read-only indexer that normalizes the extension and returns its type, or the fallback
        /// type when the table has no entry. For non-null input it never returns null, since every
        /// stored value is a non-null literal.
        /// </summary>
        public string this[string fileExtension] {
            get {
                // Only one leading dot is removed: ".PNG" becomes "PNG", while "..png" becomes
                // ".png", which has no entry and yields the fallback. A null argument throws
                // NullReferenceException here, before any lookup.
                if (fileExtension.StartsWith(".")) fileExtension = fileExtension.Substring(1);

                string mimeType;

                // Lowercasing makes "PNG" and "png" both hit the "png" key and return "image/png".
                // An empty string finds no key and drops to the fallback below.
                if (mime.TryGetValue(fileExtension.ToLower(), out mimeType))
                    return mimeType;

                // The fallback is read through the wildcard key, not the constant, so what is
                // served here is whatever the constructor stored under that key.
                return mime[C_DefaultExt];
            }
        }

    }
}
