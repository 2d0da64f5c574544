/*
 * Lists, adds and deletes ".url" shortcut files in a favorites folder tree. The root path is fixed
 * when the object is built. A current directory, which starts at the root, is moved by
 * GetFavorites(dir) and GetRootFavorites, and AddFavorites and DelFavorites work in it. Each file
 * is read by taking its first line that starts with "URL=" as the address and its file name as the
 * title.
 */
namespace Pelranix.BelteDex.parts
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Pelranix.BelteDex.Data;
    using System.Text;

    public class PelranixFavorites
    {
        private readonly string rootPath;
        /// <summary>
        /// The only mutable state. It is changed by the listing methods and read by AddFavorites,
        /// DelFavorites and IsRootDir.
        /// </summary>
        private DirectoryInfo currentDir;

        public string RootPath
        {
            get { return this.rootPath; }
        }

        public DirectoryInfo CurrentDir
        {
            get { return this.currentDir; }
        }

        public PelranixFavorites()
        {
            string path = GetFavoritesPath();
            this.rootPath = path;
            this.currentDir = new DirectoryInfo(path);
        }

        public void AddFavorites(UrlInfo urlInfo)
        {

            string dirPath = CurrentDir.FullName;

            // Removes a tab and the nine characters that Windows does not allow in file names. For
            // example, the title "A/B?" becomes the file "AB.url".
            string fileName = urlInfo.Title.Replace("\t", "").Replace("\\", "").Replace("/", "").Replace(":", "").Replace("*", "").Replace("?", "").Replace("\"", "").Replace("<", "").Replace(">", "").Replace("|", "");
            string path = dirPath + "\\" + fileName + ".url";

            int index = 1;
            // A name that is taken gets a counter: "AB (1).url", then "AB (2).url", and so on,
            // until a free name is found.
            while (File.Exists(path))
            {
                path = dirPath + "\\" + fileName + " (" + index.ToString() + ").url";
                index++;
            }

            FileInfo fileInfo = new FileInfo(path);
            FileStream fs = fileInfo.Create();

            string urlfileStr = "[InternetShortcut]" + Environment.NewLine;
            urlfileStr += ("URL=" + urlInfo.Url + Environment.NewLine);
            // Writes the shortcut text in code page 932. Closing the FileStream after Flush
            // releases the file.
            StreamWriter writer = new StreamWriter(fs, Encoding.GetEncoding(932));
            writer.Write(urlfileStr);
            writer.Flush();
            fs.Close();
        }

        public void DelFavorites(UrlInfo urlInfo)
        {
            string dirPath = CurrentDir.FullName;

            string fileName = urlInfo.Title.Replace("\t", "").Replace("\\", "").Replace("/", "").Replace(":", "").Replace("*", "").Replace("?", "").Replace("\"", "").Replace("<", "").Replace(">", "").Replace("|", "");
            // Only the exact "title.url" name is matched, so numbered copies made by AddFavorites
            // are not deleted. A missing file returns without an error.
            string path = dirPath + "\\" + fileName + ".url";
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool IsRootDir()
        {
            // An exact, case-sensitive string comparison of the two paths.
            if (CurrentDir.FullName != RootPath)
            {
                return false;
            }
            return true;
        }

        public List<object> GetFavorites()
        {
            return MakeUrlInfo(CurrentDir);
        }

        public List<object> GetFavorites(DirectoryInfo dir)
        {
            // Listing a directory also makes it the current one, so later adds and deletes go
            // there.
            currentDir = dir;
            return MakeUrlInfo(dir);
        }

        public List<object> GetRootFavorites()
        {
            DirectoryInfo rootDir = new DirectoryInfo(RootPath);
            currentDir = rootDir;
            return MakeUrlInfo(rootDir);
        }

        public static string GetFavoritesPath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
            // Where the system has no Favorites folder, the one in the user's profile is used, as
            // on Windows.
            if (path == "")
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Favorites");
            }
            return path;
        }

        public static DirectoryInfo GetFavoritesDirectoryInfo()
        {
            string path = GetFavoritesPath();
            DirectoryInfo dir = new DirectoryInfo(path);
            return dir;
        }

        /// <summary>
        /// お気に入りディレクトリ内のファイル(*.url)をすべて読み込み、List<UrlInfo>を作る
        /// </summary>
        public static List<UrlInfo> MakeUrlInfoAll(DirectoryInfo dir)
        {
            List<UrlInfo> list = new List<UrlInfo>();

            // Files come first and then each subdirectory recursively, depth first, giving one
            // flat list with no directory entries. Errors from GetFiles or GetDirectories are not
            // caught.
            FileInfo[] fileInfoArray = dir.GetFiles();
            foreach (FileInfo fileInfo in fileInfoArray)
            {
                UrlInfo urlInfo = null;
                try
                {
                    urlInfo = MakeUrlInfo(fileInfo);
                }
                catch (Exception)
                {
                    continue;
                }
                if (urlInfo != null)
                {
                    list.Add(urlInfo);
                }
            }
            DirectoryInfo[] dirArray = dir.GetDirectories();
            foreach (DirectoryInfo subDir in dirArray)
            {
                List<UrlInfo> subList = MakeUrlInfoAll(subDir);
                if (subList != null && subList.Count > 0)
                {
                    list.AddRange(subList);
                }
            }
            return list;
        }

        public static List<object> MakeUrlInfo(DirectoryInfo dir)
        {
            List<object> list = new List<object>();

            // Subdirectories come first as DirectoryInfo objects, followed by UrlInfo entries.
            // Callers must check the type of each item. Every file is tried, and files that cannot
            // be read or have no "URL=" line are dropped.
            DirectoryInfo[] dirArray = dir.GetDirectories();
            list.AddRange(dirArray);

            FileInfo[] fileInfoArray = dir.GetFiles();
            foreach (FileInfo fileInfo in fileInfoArray)
            {
                UrlInfo urlInfo = null;
                try
                {
                    urlInfo = MakeUrlInfo(fileInfo);
                }
                catch (Exception)
                {
                    continue;
                }
                if (urlInfo != null)
                {
                    list.Add(urlInfo);
                }
            }
            return list;
        }

        public static UrlInfo MakeUrlInfo(FileInfo fileInfo)
        {
            StreamReader sr = new StreamReader(fileInfo.FullName, Encoding.Default);
            while (!sr.EndOfStream)
            {
                string s = sr.ReadLine();
                // Only a line that begins with "URL=" counts, and the first such line wins. The
                // text after the prefix is taken as it is.
                if (s.IndexOf("URL=") == 0)
                {
                    string url = s.Substring("URL=".Length);
                    // Replace removes every occurrence of the extension text in the name, not only
                    // the one at the end.
                    string title = fileInfo.Name.Replace(fileInfo.Extension, "");
                    sr.Close();
                    sr.Dispose();
                    return new UrlInfo(title, url);
                }
            }
            sr.Close();
            sr.Dispose();
            // Reaching the end without a "URL=" line yields null, which the directory readers
            // skip.
            return null;
        }
    }
}
