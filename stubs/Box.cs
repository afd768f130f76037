// Stand-in for the Box cloud-storage service and its client library CB_Box.Box, which can't be
// reached here. A local folder, named by the environment variable BOX_ACCOUNT_FOLDER when a
// connection opens, stands for the account: its sub-folders are the account's folders, its file
// templates.txt lists the metadata templates, one a line ("Invoice=Number,Customer,Date:date"),
// and an upload copies the file into its folder with "<name>.metadata" beside it. Signing in
// makes new tokens; no sign-in service is behind it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using GALRANIA.Common;

namespace CB_Box.Box
{
    public class ConnectionSettings
    {
        public int Timeout { get; set; } = 60;

        public bool Connected { get; set; }

        internal string AccessToken { get; private set; } = string.Empty;

        internal string RefreshToken { get; private set; } = string.Empty;

        public void SaveTokens(string accessToken, string refreshToken)
        {
            this.AccessToken = accessToken;
            this.RefreshToken = refreshToken;
        }

        public void Serialize(Serializer writer, string key)
        {
            writer.Write(key + ".Timeout", this.Timeout);
            writer.Write(key + ".AccessToken", this.AccessToken);
            writer.Write(key + ".RefreshToken", this.RefreshToken);
        }

        public static ConnectionSettings Deserialize(Deserializer reader, string key)
        {
            var settings = new ConnectionSettings { Timeout = reader.ReadInt32(key + ".Timeout") };
            settings.SaveTokens(reader.ReadString(key + ".AccessToken"), reader.ReadString(key + ".RefreshToken"));
            return settings;
        }
    }

    public class Folder
    {
        internal Folder(string name, string path)
        {
            this.Name = name;
            this.Path = path;
        }

        public string Name { get; }

        /// <summary>
        /// The names from the account's main folder down, joined by '/'.
        /// </summary>
        public string Path { get; }
    }

    public class IndexField
    {
        internal IndexField(string definition)
        {
            var parts = definition.Split(':');
            this.Name = parts[0].Trim();
            this.IsDate = parts.Length > 1 && "date" == parts[1].Trim();
        }

        public string Name { get; }

        internal bool IsDate { get; }
    }

    public class Template
    {
        internal Template(string definition)
        {
            var parts = definition.Split(new[] { '=' }, 2);
            this.Name = parts[0].Trim();
            this.Fields = parts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(field => new IndexField(field)).ToArray();
        }

        public string Name { get; }

        internal IndexField[] Fields { get; }

        public override string ToString()
        {
            return this.Name;
        }
    }

    public class BoxConnector
    {
        private const string AccountVariable = "BOX_ACCOUNT_FOLDER";

        private string m_Account;
        private string m_Log = string.Empty;
        private ConnectionSettings m_Settings;
        private IndexField[] m_Fields = new IndexField[0];

        public bool Connected { get; private set; }

        public Folder MainFolder { get; private set; }

        /// <summary>
        /// Signs in with the saved tokens. Without them, an interactive open signs in anew and
        /// saves the new tokens, and any other fails.
        /// </summary>
        public void Open(string logLocation, ConnectionSettings settings, int retryDelay, bool interactive)
        {
            this.m_Log = string.IsNullOrEmpty(logLocation) ? string.Empty : Path.Combine(logLocation, "Box.log");
            this.Record("Open: timeout {0} s, retry delay {1} s", settings.Timeout, retryDelay);

            var account = Environment.GetEnvironmentVariable(AccountVariable);
            if (!Directory.Exists(account))
                throw new Exception("The Box account can't be reached: " + AccountVariable + " names no folder.");
            if (string.IsNullOrEmpty(settings.AccessToken))
            {
                if (!interactive)
                    throw new Exception("Not signed in to Box. Log in from the export setup.");
                settings.SaveTokens(Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));
            }

            this.m_Account = account;
            this.m_Settings = settings;
            var name = new DirectoryInfo(account).Name;
            this.MainFolder = new Folder(name, name);
            this.Connected = settings.Connected = true;
        }

        public void Close()
        {
            this.Record("Close");
            this.Connected = false;
            if (null != this.m_Settings)
                this.m_Settings.Connected = false;
        }

        public Folder[] GetFolders(Folder folder)
        {
            this.Record("GetFolders: {0}", folder.Path);
            return Directory.GetDirectories(this.LocalPath(folder.Path)).OrderBy(directory => directory)
                .Select(directory => new Folder(Path.GetFileName(directory), folder.Path + "/" + Path.GetFileName(directory))).ToArray();
        }

        public Template[] GetTemplates()
        {
            this.Record("GetTemplates");
            var file = Path.Combine(this.m_Account, "templates.txt");
            return File.Exists(file) ? File.ReadAllLines(file).Where(line => line.Contains("=")).Select(line => new Template(line)).ToArray() : new Template[0];
        }

        /// <summary>
        /// The template's fields; an upload's metadata goes to the template asked for last.
        /// </summary>
        public IndexField[] GetIndexFields(Template template)
        {
            this.Record("GetIndexFields: {0}", template.Name);
            return this.m_Fields = template.Fields;
        }

        /// <summary>
        /// No name means no template, with no fields; an unknown name throws.
        /// </summary>
        public IndexField[] GetIndexFields(string templateName)
        {
            if (string.IsNullOrEmpty(templateName))
                return this.m_Fields = new IndexField[0];
            return this.GetIndexFields(this.GetTemplates().FirstOrDefault(template => template.Name == templateName)
                ?? throw new Exception("Unknown metadata template: " + templateName));
        }

        /// <summary>
        /// Copies the file to its path, "Main/A/name.TIF", and keeps its description, MIME type and
        /// metadata beside it. A date field's value is read with the date format, such as
        /// "YYYYMMDD", and kept as yyyy-MM-dd.
        /// </summary>
        public void UploadFile(string file, string path, string mimeType, string description, IDictionary<string, string> metadata, string dateFormat)
        {
            this.Record("UploadFile: {0} to {1}", file, path);

            var folder = this.LocalPath(path.Substring(0, path.LastIndexOf('/')));
            if (!Directory.Exists(folder))
                throw new DirectoryNotFoundException("Box folder not found: " + path.Substring(0, path.LastIndexOf('/')));

            var format = dateFormat.Replace("YYYY", "yyyy").Replace("YY", "yy").Replace("DD", "dd");
            var lines = new List<string> { "Description=" + description, "MimeType=" + mimeType };
            foreach (var field in metadata)
            {
                var value = field.Value;
                DateTime date;
                if (this.m_Fields.Any(indexField => indexField.Name == field.Key && indexField.IsDate))
                {
                    if (!DateTime.TryParseExact(field.Value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        throw new FormatException(string.Format("The value \"{0}\" of the date field {1} doesn't fit the date format {2}.", field.Value, field.Key, dateFormat));
                    value = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
                lines.Add(field.Key + "=" + value);
            }

            var target = Path.Combine(folder, path.Substring(path.LastIndexOf('/') + 1));
            File.Copy(file, target, true);
            File.WriteAllLines(target + ".metadata", lines);
        }

        public void LogException(Exception exception)
        {
            this.Record("Exception: {0}", exception.Message);
        }

        private string LocalPath(string path)
        {
            var names = path.Split('/');
            if (names[0] != this.MainFolder.Name)
                throw new DirectoryNotFoundException("Box folder not found: " + path);
            return Path.Combine(new[] { this.m_Account }.Concat(names.Skip(1)).ToArray());
        }

        private void Record(string format, params object[] args)
        {
            if (!string.IsNullOrEmpty(this.m_Log))
                File.AppendAllText(this.m_Log, DateTime.Now.ToString("s") + " " + string.Format(format, args) + Environment.NewLine);
        }
    }
}
