/*
 * Turns settings and status objects into indented JSON text, and reads them back from files. The
 * Create overloads all share the options field. Each Parse method reads a file as UTF-8 and
 * deserializes it only when the text is longer than 3 characters; otherwise it returns a new
 * default object. Parse_ES and Parse_ES2 return nothing and instead write into
 * MainWindow.ep_ESset. Parse_ES2 only replaces the first element of arrays that ep_ESset already
 * holds, so that object has to be filled in first, for example by Parse_ES.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using System.Windows.Controls;




namespace epSettingApp
{
    partial class JsonCreator
    {
        /// <summary>
        /// Shared by the Create overloads and mutable because it is public. The relaxed encoder
        /// writes non-ASCII text and characters such as &lt; and &amp; without escaping them. The
        /// Parse methods declare their own local variable called options, which hides this field.
        /// </summary>
        public JsonSerializerOptions options = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = true
        };

        /// <summary>
        /// Returns the indented JSON for ep_set using the shared options; a null argument gives the
        /// text "null".
        /// </summary>
        public string Create(EP_Settings ep_set)
        {
            string jsonText = JsonSerializer.Serialize(ep_set, options);
            return jsonText;
        }

        /// <summary>
        /// Same as the EP_Settings overload; the overload chosen at compile time decides which
        /// type's members are written.
        /// </summary>
        public string Create(EP_SSsettings ep_set)
        {
            string jsonText = JsonSerializer.Serialize(ep_set, options);
            return jsonText;
        }


        /// <summary>
        /// Serializes an EP_ESsettings, the same type that Parse_ES reads back into
        /// MainWindow.ep_ESset.
        /// </summary>
        public string Create(EP_ESsettings ep_set)
        {

            string jsonText = JsonSerializer.Serialize(ep_set, options);

            
            return jsonText;
        }

        /// <summary>
        /// Returns null only when FileNotFoundException is thrown, which can happen if the file
        /// disappears between the existence check and the open. A missing file, or text of 3
        /// characters or fewer such as "{}", returns a default EP_Settings. Text of "null" is 4
        /// characters long, so it is deserialized and gives null. Malformed JSON and other IO
        /// errors are not caught and reach the caller.
        /// </summary>
        public EP_Settings Parse(string file)
        {
            // IncludeFields lets public fields be read as well as properties.
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
            };
            EP_Settings s = new EP_Settings();
            try
            {
                if (File.Exists(file ))
                {
                    using (FileStream fs = File.OpenRead(file))
                    using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                    {
                        string str = reader.ReadToEnd();
                        
                        // Text of 3 characters or fewer, such as an empty file, skips
                        // deserialization and leaves the default object in place.
                        if (str.Length > 3)
                        {


                        s = JsonSerializer.Deserialize<EP_Settings>(str, options);

                        }

                    }
                }
            }
            catch(FileNotFoundException)
            {
                return null;
            }
            


            return s;
        }
        /// <summary>
        /// Has the same body and the same outcomes as Parse: null, a default EP_Settings, or the
        /// deserialized object.
        /// </summary>
        public EP_Settings Parse_setting(string file)
        {
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
            };
            EP_Settings s = new EP_Settings();
            try
            {
                if (File.Exists(file))
                {
                    using (FileStream fs = File.OpenRead(file))
                    using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                    {
                        string str = reader.ReadToEnd();

                        if (str.Length > 3)
                        {


                            s = JsonSerializer.Deserialize<EP_Settings>(str, options);

                        }

                    }
                }
            }
            catch (FileNotFoundException)
            {
                return null;
            }
           
              

           return s;
        }
        /// <summary>
        /// Follows the same steps as Parse but produces an EP_StatusSettings.
        /// </summary>
        public EP_StatusSettings Parse_status_setting(string file)
        {
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
            };
            EP_StatusSettings s = new EP_StatusSettings();
            try
            {
                if (File.Exists(file))
                {
                    using (FileStream fs = File.OpenRead(file))
                    using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                    {
                        string str = reader.ReadToEnd();
                        
                        if (str.Length > 3)
                        {


                        s = JsonSerializer.Deserialize<EP_StatusSettings>(str, options);

                        }

                    }
                }
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            

            return s;
        }

        /// <summary>
        /// Follows the same steps as Parse but produces an EP_SSsettings.
        /// </summary>
        public EP_SSsettings Parse_SS(string file)
        {
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
            };
            EP_SSsettings s = new EP_SSsettings();
            try
            {
                if (File.Exists(file))
                {
                    using (FileStream fs = File.OpenRead(file))
                    using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                    {
                        string str = reader.ReadToEnd();
                        
                        if (str.Length > 3)
                        {


                            s = JsonSerializer.Deserialize<EP_SSsettings>(str, options);

                        }

                    }
                }
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            

            return s;
        }

        /// <summary>
        /// Replaces MainWindow.ep_ESset with the file's contents. When the file is missing or its
        /// text is 3 characters or fewer, the current object is left unchanged. A
        /// FileNotFoundException is swallowed; any other exception reaches the caller.
        /// </summary>
        public void Parse_ES(string file)
        {
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
            };
            try
            {
                if (File.Exists(file))
                {
                    using (FileStream fs = File.OpenRead(file))
                    using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                    {
                        string str = reader.ReadToEnd();
                        
                        if (str.Length > 3)
                        {


                            // The local options are not passed here, so the serializer's defaults
                            // apply and public fields are not read.
                            MainWindow.ep_ESset = JsonSerializer.Deserialize<EP_ESsettings>(str);



                        }

                    }
                }
            }
            catch (FileNotFoundException)
            {
                
            }

        }

        /// <summary>
        /// Updates parts of the existing MainWindow.ep_ESset instead of replacing it. ep_ESset and
        /// each array touched must already exist and hold at least one element. Only index 0 of
        /// each array is overwritten, and later elements keep their values.
        /// </summary>
        public void Parse_ES2(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    using (FileStream fs = File.OpenRead(file))
                    using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                    {
                        string str = reader.ReadToEnd();

                        if (str.Length > 3)
                        {


                            // Reading into an ExpandoObject lets the top-level keys be enumerated
                            // without a fixed type.
                            dynamic obj = JsonSerializer.Deserialize<System.Dynamic.ExpandoObject>(str);
                            foreach (dynamic element in obj)
                            {

                                // Keys are matched by substring, so a key such as "panelinfo_9"
                                // picks this branch. A key that contains two of the names runs
                                // both branches, and a key that contains none is ignored.
                                if ( element.Key.Contains("panelinfo")) {

                                    // The first item of the key's value is deserialized with
                                    // default options and stored in the first slot.
                                    MainWindow.ep_ESset.panelinfo_9[0] = JsonSerializer.Deserialize<Panelinfo9>(element.Value[0]);
                                
                                }

                                if (element.Key.Contains("ftpserver")) {

                                    // Same pattern as above, for the ftpserver section.
                                    MainWindow.ep_ESset.ftpserver_9[0] = JsonSerializer.Deserialize<Ftpserver9>(element.Value[0]);
                                
                                }

                                if (element.Key.Contains("httpserver")) {

                                    MainWindow.ep_ESset.httpserver_9[0] = JsonSerializer.Deserialize<Httpserver9>(element.Value[0]);
                                }
                                if (element.Key.Contains("httpclient"))
                                {

                                    MainWindow.ep_ESset.httpclient_9[0] = JsonSerializer.Deserialize<Httpclient9>(element.Value[0]);




                                }

                                if (element.Key.Contains("proxyserver"))
                                {

                                    MainWindow.ep_ESset.proxyserver_9[0] = JsonSerializer.Deserialize<Proxyserver9>(element.Value[0]);


                                }

                                if (element.Key.Contains("settingpanel"))
                                {

                                    MainWindow.ep_ESset.settingpanel_9[0] = JsonSerializer.Deserialize<Settingpanel9>(element.Value[0]);


                                }
                                if (element.Key.Contains("settingterminal"))
                                {

                                    MainWindow.ep_ESset.settingterminal_9[0] = JsonSerializer.Deserialize<Settingterminal9>(element.Value[0]);


                                }

                            }

                        }

                    }
                }
            }
            catch (FileNotFoundException)
            {

            }

        }



        /// <summary>
        /// Follows the same steps as Parse and returns an EP_Status. Null is returned only on
        /// FileNotFoundException, and a default EP_Status is returned when the file is missing or
        /// its text is too short.
        /// </summary>
        public EP_Status Parse_st(string file) {
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
            };
            EP_Status e_status = new EP_Status();
            try
            {
                if (File.Exists(file))
                {
                    using (FileStream fs = File.OpenRead(file))
                    using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                    {
                        string str = reader.ReadToEnd();

                        if (str.Length > 3)
                        {


                            // The local options are not passed here, so the default serializer
                            // options apply.
                            e_status = JsonSerializer.Deserialize<EP_Status>(str);
            }

                    }
}
}
            catch (FileNotFoundException)
            {
                return null;
            }


            return e_status;

        }



    }
}
