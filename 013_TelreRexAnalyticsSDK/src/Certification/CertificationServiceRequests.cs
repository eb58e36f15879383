using System.Collections.Generic;
using TelreRex.Analytics.SDK.Types.Certification;

namespace TelreRex.Analytics.SDK.Certification {
    #region Types
    
    public class ConfigConvertImagesToTemplate
    {
        /// <summary>Path to the directory with the source images</summary>
        [Newtonsoft.Json.JsonProperty("source_dir")]
        public string SourceDir { get; set; }
        
        /// <summary>The path to the empty or non-existent directory where you want to save the templates</summary>
        [Newtonsoft.Json.JsonProperty("target_dir")]
        public string TargetDir { get; set; }

        /// <summary>Path to the log file</summary>
        [Newtonsoft.Json.JsonProperty("log_file")]
        public string LogFilePath { get; set; }
    }

    public class ConfigDetectImage
    {
        /// <summary>The path to the source image</summary>
        [Newtonsoft.Json.JsonProperty("image_path")]
        public string ImagePath { get; set; }

        /// <summary>Path to the log file</summary>
        [Newtonsoft.Json.JsonProperty("log_file")]
        public string LogFilePath { get; set; }
        
        /// <summary>The path to the original image with the drawn result</summary>
        [Newtonsoft.Json.JsonProperty("result_image_path")]
        public string ResultImagePath { get; set; }
    }

    /// <summary>
    /// Length has no JsonProperty, so it is written under its own naming-strategy name.
    /// </summary>
    public class ConfigDetectionManySources
    {
        /// <summary>Paths to log files for each source in the list</summary>
        [Newtonsoft.Json.JsonProperty("log_files")]
        public string[] LogFilePaths { get; set; }
    
        /// <summary>Paths to directories with images to be detected</summary>
        [Newtonsoft.Json.JsonProperty("image_dirs")]
        public string[] ImagesDir { get; set; }
    
        /// <summary>The length of the pre-set list of sources</summary>
        public int Length { get; set; }
    }
    
    public class ConfigDetectionOneSource
    {
        /// <summary>Log file path</summary>
        [Newtonsoft.Json.JsonProperty("log_file")]
        public string LogFilePath { get; set; }
    
        /// <summary>Path to directory with images</summary>
        [Newtonsoft.Json.JsonProperty("image_dir")]
        public string ImagesDir { get; set; }
    }

    public class ConfigDir
    {
        /// <summary>
        /// Directory with configuration files, including: <br />
        /// * Configuration file: <b>configuration.json</b> <br />
        /// * <b>detectors.json</b> <br />
        /// * <b>hash_config.json</b> <br />
        /// * <b>channels.conf</b> <br />
        /// * Model file: <b>model.mdl</b> <br />
        /// </summary>
        [Newtonsoft.Json.JsonProperty("config")]
        public string DirPath { get; set; }
    }

    /// <summary>
    /// Adds the list_length field to the base configuration's fields.
    /// </summary>
    public class ConfigIdentificationManySources : ConfigDetectionManySources
    {
        /// <summary>The threshold for object identification is from 15 to 75</summary>
        [Newtonsoft.Json.JsonProperty("list_length")]
        public int ListLength { get; set; }
    }

    public class ConfigIdentificationOneSource : ConfigDetectionOneSource
    {
        /// <summary>The threshold for object identification is from 15 to 75</summary>
        [Newtonsoft.Json.JsonProperty("list_length")]
        public int ListLength { get; set; }
    }

    public class ConfigIdentifyImage
    {
        /// <summary>Path to the template to be recognized</summary>
        [Newtonsoft.Json.JsonProperty("query_file")]
        public string QueryFile { get; set; }

        /// <summary>Path to the output file</summary>
        [Newtonsoft.Json.JsonProperty("result_file")]
        public string ResultFile { get; set; }

        /// <summary>The path to the original image with the drawn result</summary>
        [Newtonsoft.Json.JsonProperty("result_image_path")]
        public string ResultImagePath { get; set; }

        /// <summary>The threshold for object identification is from 15 to 75</summary>
        [Newtonsoft.Json.JsonProperty("list_length")]
        public int ListLength { get; set; }
        
    }

    public class ConfigMatchTemplates
    {
        /// <summary>The path to the directory with the results of analytics to check for matches with each other.</summary>
        [Newtonsoft.Json.JsonProperty("log_dir")]
        public string LogDirPath { get; set; }
    }

    /// <summary>
    /// Type 0 starts from an empty database; 1 loads any images.
    /// </summary>
    public class ConfigUploadTemplates
    {
        /// <summary>The path to the directory with the templates</summary>
        [Newtonsoft.Json.JsonProperty("target_dir")]
        public string TargetDir { get; set; }
    
        /// <summary>Calculation mode (0 - empty database, 1 - loading any images)</summary>
        public int Type { get; set; }
    }

    /// <summary>
    /// These fields have no JsonProperty, so their key names come from the serializer's naming
    /// strategy.
    /// </summary>
    public class ConfigVideoSource
    {
        /// <summary>Path to source images to stream</summary>
        public string Source { get; set; }

        /// <summary>Spectral mode of the stream</summary>
        public int Mode { get; set; }
    }

    /// <summary>
    /// A list of sources of images and the format in which they are served.
    /// </summary>
    public class ConfigVideoSources
    {
        /// <summary>List of sources for image transmission</summary>
        public string[] Sources { get; set; }

        /// <summary>Spectral mode of the input stream</summary>
        public int Mode { get; set; }
    }
    
    #endregion
}
