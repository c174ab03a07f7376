/*
 * Builds a surgery model from a package, which is either a folder on disk or a stream holding a
 * volume image. The package root must contain surgery.xml, which is parsed into stages, and each
 * stage is parsed into ordered actions of six kinds; paths in the XML point to background, option
 * and animation files inside the same package. The static instrument dictionary set by Initialize
 * is shared by every loader and must be set before loading actions that name instruments. Each
 * public call creates a fresh loader: its package directory field is set only while the XML is
 * walked, and its general animation frame rate is read before any stage, because action animations
 * fall back to it. Missing files, empty or unknown instrument ids and unreadable XML end in
 * DataException; other missing required elements or attributes fail with the exceptions of the
 * calls that read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using FSCommon;
using MemFS;
using _2dPrimitives;

namespace CutChecker.Common
{
    /// <summary>
    /// Загружает операцию из пакета операции.
    /// </summary>
    public class SurgeryLoader
    {
        #region Fields

        /// <summary>
        /// Name of the metadata file, looked up directly in the package root; lostFileMessage takes
        /// the missing path as its only argument.
        /// </summary>
        private const string surgeryMetadataFileName = "surgery.xml";
        private const string lostFileMessage = "В пакете операции отсутствует файл {0}";

        #region TagNames

        /// <summary>
        /// These names are passed to Element and Attribute as names without a namespace, so
        /// matching is exact and case-sensitive; LoadStage and the question loaders instead switch
        /// on the local name of each child.
        /// </summary>
        private const string SurgeryTagName = "Surgery";
        private const string StagesTagName = "Stages";
        private const string StageTagName = "Stage";
        private const string ClickAreaActionTagName = "ClickAreaAction";
        private const string ClickPointActionTagName = "ClickPointAction";
        private const string DrawLineActionTagName = "DrawLineAction";
        private const string DrawAreaActionTagName = "DrawAreaAction";
        private const string PointTagName = "Point";
        private const string TargetLineTagName = "TargetLine";
        private const string TargetContourTagName = "TargetContour";
        private const string BackgroundTagName = "Background";
        private const string AnimationTagName = "Animation";
        private const string TextQuestionTagName = "TextQuestion";
        private const string ImageQuestionTagName = "ImageQuestion";
        private const string TextTagName = "Text";
        private const string OptionTagName = "Option";
        private const string TextHelpTagName = "TextHelp";
        private const string DescriptionTagName = "Description";
        private const string OperatingFieldTagName = "OperatingField";
        private const string LineAccuracyRatioTagName = "LineAccuracyRatio";
        private const string ContourAccuracyRatioTagName = "ContourAccuracyRatio";
        private const string ThresholdTagName = "Threshold";
        private const string PointThresholdTagName = "PointThreshold";
        private const string LineThresholdTagName = "LineThreshold";
        private const string ContourThresholdTagName = "ContourThreshold";
        private const string FrameRateTagName = "AnimationFrameRate";

        #endregion TagNames

        #region AttributeNames

        /// <summary>
        /// Attribute names are looked up the same way; Value is shared by option text and by the
        /// single-number elements read through LoadDoubleValue, and Path by backgrounds, animations
        /// and image options.
        /// </summary>
        private const string IdAttributeName = "Id";
        private const string NameAttributeName = "Name";
        private const string InstrumentIdAttributeName = "InstrumentId";
        private const string AlternativeInstrumentIdAttributeName = "AlternativeInstrumentId";
        private const string XAttributeName = "X";
        private const string YAttributeName = "Y";
        private const string ValueAttributeName = "Value";
        private const string WidthAttributeName = "Width";
        private const string HeightAttributeName = "Height";
        private const string PathAttributeName = "Path";
        private const string IsDirectedAttributeName = "IsDirected";
        private const string FrameRateAttributeName = "FrameRate";
        private const string FrameExposureAttributeName = "Exposure";
        private const string LastFrameExposureAttributeName = "LastFrameExposure";
        private const string LineRatioAttributeName = "LineRatio";
        private const string StartPointRatioAttributeName = "StartPointRatio";
        private const string EndPointRatioAttributeName = "EndPointRatio";
        private const string JointRatioAttributeName = "JointRatio";
        private const string IsRightAttributeName = "IsRight";

        #endregion AttributeNames

        /// <summary>
        /// Static, so one instrument map serves all loaders in the process; Initialize replaces it,
        /// and GetInstrument reads it for every action.
        /// </summary>
        private static IDictionary<string, Instrument> _instrumentDictionary;
        /// <summary>
        /// Package directory that relative paths resolve against; LoadSurgeryData sets it for one
        /// parse and resets it to null afterwards.
        /// </summary>
        private IDirectory _surgeryContent;
        /// <summary>
        /// Default frame rate from the AnimationFrameRate element, used by LoadAnimation when an
        /// Animation element has no FrameRate attribute.
        /// </summary>
        private double _generalAnimationFrameRate;

        #endregion Fields

        #region 'Public' sector

        /// <summary>
        /// Must be called before any load whose actions carry InstrumentId or
        /// AlternativeInstrumentId attributes, because GetInstrument looks ids up in this map using
        /// the dictionary's own key comparer.
        /// </summary>
        public static void Initialize(IDictionary<string, Instrument> instrumentDictionary)
        {
            _instrumentDictionary = instrumentDictionary;
        }

        /// <summary>
        /// Загружает операцию из потока данных операции.
        /// </summary>
        /// <param name="surgeryDataStream">Поток данных операции.</param>
        /// <returns>Загруженная операция.</returns>
        public static Surgery LoadSurgeryOperation(Stream surgeryDataStream)
        {
            // A fresh loader per call keeps the per-parse fields from carrying over between
            // packages. The stream is consumed and disposed inside LoadSurgery, and the result is
            // converted to Surgery, while the path overload returns the raw SurgeryData.
            var loader = new SurgeryLoader();
            return loader.LoadSurgery(surgeryDataStream).Convert();
        }

        /// <summary>
        /// Загружает операцию из папки с данными операции.
        /// </summary>
        /// <param name="surgeryDataPath">Путь до папки с данными операции.</param>
        /// <returns>Загруженная операция.</returns>
        public static SurgeryData LoadSurgeryOperation(string surgeryDataPath)
        {
            // The folder becomes the Content of the result, so image and animation files read
            // later come from the same folder on disk.
            var loader = new SurgeryLoader();
            var folder = new Folder(surgeryDataPath);
            var surgery = loader.LoadSurgeryData(folder);
            surgery.Content = folder;
            return surgery;
        }

        #endregion 'Public' sector

        #region 'Private' sector

        private SurgeryData LoadSurgery(Stream surgeryDataStream)
        {
            Volume volume;
            MemFS.Directory surgeryContent;
            // The using block disposes the caller's stream as soon as the volume has been created
            // from it, so the caller must not use that stream again.
            using (surgeryDataStream)
            {
                volume = Volume.CreateFromImage(surgeryDataStream);
                surgeryContent = volume.Root;
            }

            // The whole volume, not just its root directory, becomes the Content of the result.
            var surgery = LoadSurgeryData(surgeryContent);
            surgery.Content = volume;
            return surgery;
        }

        private SurgeryData LoadSurgeryData(IDirectory surgeryContent)
        {
            // Stored in a field so the nested loaders for backgrounds, image options and
            // animations can resolve their paths without the directory being passed down to them.
            _surgeryContent = surgeryContent;

            IFile surgeryMetadataFile;
            // surgery.xml must sit directly in the package root; otherwise the error message names
            // the missing file.
            if (!_surgeryContent.TryGetFile(surgeryMetadataFileName, out surgeryMetadataFile))
            {
                throw new DataException(String.Format(lostFileMessage, surgeryMetadataFileName));
            }

            XDocument document;
            try
            {
                // Setting XmlResolver to null stops the reader from resolving external DTDs or
                // entities that the XML refers to.
                document = XDocument.Load(new XmlTextReader(surgeryMetadataFile.Stream) { XmlResolver = null });
            }
            catch (Exception exception)
            {
                // Any failure while parsing is wrapped in DataException, with the original
                // exception kept as the inner one.
                throw new DataException(String.Format("Не удалось открыть пакет операции. '{0}'.", exception.Message), exception);
            }

            var surgery = LoadSurgery(document.Root);
            // Reset only on success; if an exception escapes, the field keeps its value, but the
            // public methods then discard the loader.
            _surgeryContent = null;
            return surgery;
        }

        private SurgeryData LoadSurgery(XElement rootElement)
        {
            // The Id and Name attributes and the Description element are required; if one is
            // absent, the .Value access throws NullReferenceException.
            var identifier = rootElement.Attribute(IdAttributeName).Value;
            var name = rootElement.Attribute(NameAttributeName).Value;
            var description = rootElement.Element(DescriptionTagName).Value;
            var operatingField = LoadField(rootElement);
            // The surgery-level accuracy ratios are optional and stay null when their elements are
            // absent.
            var lineCongruityRatio = LoadLineCongruityRatio(rootElement);
            var contourCongruityRatio = LoadContourCongruityRatio(rootElement);
            // The three thresholds are required at the surgery level: LoadDoubleValue returns null
            // for a missing element or Value attribute, and reading .Value of that empty nullable
            // throws InvalidOperationException.
            var pointThreshold = LoadDoubleValue(rootElement, PointThresholdTagName).Value;
            var lineThreshold = LoadDoubleValue(rootElement, LineThresholdTagName).Value;
            var contourThreshold = LoadDoubleValue(rootElement, ContourThresholdTagName).Value;

            // Read before the stages are loaded, because LoadAnimation inside each action uses
            // this value as the fallback frame rate; if it were read after the loop, every
            // animation without its own FrameRate would get the field's default of 0.
            _generalAnimationFrameRate = LoadDoubleValue(rootElement, FrameRateTagName).Value;

            // Stages keep document order; a Stages element with no Stage children gives an empty
            // list, while a missing Stages element makes the Elements call throw
            // NullReferenceException.
            var stageElements = rootElement.Element(StagesTagName).Elements(StageTagName);
            var stages = new List<Stage>();
            foreach (XElement stageElement in stageElements)
            {
                var stage = LoadStage(stageElement);
                stages.Add(stage);
            }

            var data = new SurgeryData(
                identifier,
                name,
                description,
                operatingField,
                stages,
                lineCongruityRatio,
                contourCongruityRatio,
                pointThreshold,
                lineThreshold,
                contourThreshold);

            return data;
        }

        private Stage LoadStage(XElement rootElement)
        {
            var name = rootElement.Attribute(NameAttributeName).Value;
            var description = rootElement.Element(DescriptionTagName).Value;

            // Every child is visited, so Description and any unknown tags fall through the switch
            // and are skipped; actions of all kinds keep the order in which they appear instead of
            // being grouped by type.
            var childrenElements = rootElement.Elements();
            var actions = new List<Action>();
            
            foreach (XElement childElement in childrenElements)
            {
                var localName = childElement.Name.LocalName;
                switch (localName)
                {
                    case ClickAreaActionTagName:
                        var clickAreaAction = LoadClickAreaAction(childElement);
                        actions.Add(clickAreaAction);
                        break;
                    case ClickPointActionTagName:
                        var clickPointAction = LoadClickPointAction(childElement);
                        actions.Add(clickPointAction);
                        break;
                    case DrawLineActionTagName:
                        var drawLineAction = LoadDrawLineAction(childElement);
                        actions.Add(drawLineAction);
                        break;
                    case DrawAreaActionTagName:
                        var drawAreaAction = LoadDrawAreaAction(childElement);
                        actions.Add(drawAreaAction);
                        break;
                    case TextQuestionTagName:
                        var textQuestion = LoadTextQuestion(childElement);
                        actions.Add(textQuestion);
                        break;
                    case ImageQuestionTagName:
                        var imageQuestion = LoadImageQuestion(childElement);
                        actions.Add(imageQuestion);
                        break;
                }
            }

            var stage = new Stage(name, description, actions);
            return stage;
        }

        /// <summary>
        /// Click-area actions reuse the TargetContour shape of draw-area actions, but they read no
        /// threshold and no accuracy ratio.
        /// </summary>
        private ClickAreaAction LoadClickAreaAction(XElement rootElement)
        {
            var identifier = rootElement.Attribute(IdAttributeName).Value;
            // TextHelp is optional; its text, or an empty string when it is absent, becomes the
            // action description.
            var description = LoadValue(rootElement, TextHelpTagName) ?? String.Empty;
            var instruments = GetInstruments(rootElement);
            // Each TargetContour element yields one ClosedPolygon built from its Point children in
            // document order.
            var contours = rootElement.Elements(TargetContourTagName)
                .Select(lineElement => ClosedPolygon.MakeWith(LoadLine(lineElement)))
                .ToArray();
            // A background is required for every action: its Path must name a file in the package,
            // or DataException is thrown. Animation is optional and comes back null when absent.
            var background = LoadBackground(rootElement);
            var animation = LoadAnimation(rootElement);
            var action = new ClickAreaAction(identifier, description, instruments, contours, background, animation);
            return action;
        }

        private ClickPointAction LoadClickPointAction(XElement rootElement)
        {
            var identifier = rootElement.Attribute(IdAttributeName).Value;
            var description = LoadValue(rootElement, TextHelpTagName) ?? String.Empty;
            var instruments = GetInstruments(rootElement);
            // Only direct Point children are read; X and Y must parse as UInt16, so "-1" or
            // "70000" throw OverflowException and "1.5" throws FormatException.
            var points = rootElement.Elements(PointTagName)
                .Select(
                    pointElement =>
                        {
                            var xValue = pointElement.Attribute(XAttributeName).Value;
                            var yValue = pointElement.Attribute(YAttributeName).Value;
                            return new Point(UInt16.Parse(xValue), UInt16.Parse(yValue));
                        })
                .ToArray();
            var background = LoadBackground(rootElement);
            var animation = LoadAnimation(rootElement);
            // Threshold stays nullable here, so an action without a Threshold element passes null
            // instead of failing the way the surgery-level thresholds do.
            var accuracyThreshold = LoadDoubleValue(rootElement, ThresholdTagName);
            var action = new ClickPointAction(
                identifier, description, instruments, points, accuracyThreshold, background, animation);
            return action;
        }

        private DrawLineAction LoadDrawLineAction(XElement rootElement)
        {
            var identifier = rootElement.Attribute(IdAttributeName).Value;
            var description = LoadValue(rootElement, TextHelpTagName) ?? String.Empty;
            var instruments = GetInstruments(rootElement);
            // IsDirected defaults to false when the attribute is missing; when present,
            // Boolean.Parse accepts "true" or "false" in any letter case and throws
            // FormatException for other text such as "1".
            var isDirected = (rootElement.Attribute(IsDirectedAttributeName) != null) &&
                             Boolean.Parse(rootElement.Attribute(IsDirectedAttributeName).Value);
            // Target lines become open Polygon instances, unlike the ClosedPolygon contours of the
            // area actions.
            var targetLines = rootElement.Elements(TargetLineTagName)
                .Select(LoadLine)
                .Select(Polygon.MakeWith)
                .ToArray();
            var background = LoadBackground(rootElement);
            var animation = LoadAnimation(rootElement);
            // The per-action LineAccuracyRatio is read from the action element itself and is null
            // when the action has none.
            var lineCongruityRatio = LoadLineCongruityRatio(rootElement);
            var accuracyThreshold = LoadDoubleValue(rootElement, ThresholdTagName);
            var action = new DrawLineAction(
                identifier, description, instruments, targetLines, isDirected, lineCongruityRatio,
                accuracyThreshold, background, animation);
            return action;
        }

        private DrawAreaAction LoadDrawAreaAction(XElement rootElement)
        {
            var identifier = rootElement.Attribute(IdAttributeName).Value;
            var description = LoadValue(rootElement, TextHelpTagName) ?? String.Empty;
            var instruments = GetInstruments(rootElement);
            var contours = rootElement.Elements(TargetContourTagName)
                .Select(lineElement => ClosedPolygon.MakeWith(LoadLine(lineElement)))
                .ToArray();
            var background = LoadBackground(rootElement);
            var animation = LoadAnimation(rootElement);
            // Area drawing takes its own ContourAccuracyRatio from the action element, which is
            // null when absent.
            var contourCongruityRatio = LoadContourCongruityRatio(rootElement);
            var accuracyThreshold = LoadDoubleValue(rootElement, ThresholdTagName);
            var action = new DrawAreaAction(identifier, description, instruments, contours,
                contourCongruityRatio, accuracyThreshold, background, animation);
            return action;
        }

        private TextQuestion LoadTextQuestion(XElement rootElement)
        {
            var identifier = rootElement.Attribute(IdAttributeName).Value;
            var description = LoadValue(rootElement, TextHelpTagName) ?? String.Empty;

            // Text and Option children are picked out by local name; a question with no Text child
            // gets null text, and when there are several, the last one wins.
            var children = rootElement.Elements();
            string text = null;
            var allOptions = new List<TextOption>();
            var correctOptions = new List<TextOption>();

            foreach (var child in children)
            {
                var name = child.Name.LocalName;
                switch (name)
                {
                    case TextTagName:
                        text = child.Value;
                        break;
                    case OptionTagName:
                        // The same option instance goes into both lists, so the correct answers
                        // are a subset of all options by reference. Example: three Option children
                        // with IsRight="true" only on the second give three options and one
                        // correct answer, that second option.
                        var option = LoadTextOption(child);
                        allOptions.Add(option);
                        if (IsRightAnswer(child))
                        {
                            correctOptions.Add(option);
                        }
                        break;
                }
            }

            // Both arrays keep document order; a question with no IsRight option gets an empty
            // correct-answer array.
            var question = new TextQuestion(identifier, text, description, allOptions.ToArray(), correctOptions.ToArray());
            return question;
        }

        /// <summary>
        /// Follows the same walk as LoadTextQuestion, except that each option loads an image file
        /// from the package, so a missing option file aborts the whole load.
        /// </summary>
        private ImageQuestion LoadImageQuestion(XElement rootElement)
        {
            var identifier = rootElement.Attribute(IdAttributeName).Value;
            var description = LoadValue(rootElement, TextHelpTagName) ?? String.Empty;

            var children = rootElement.Elements();
            string text = null;
            var allOptions = new List<ImageOption>();
            var correctOptions = new List<ImageOption>();

            foreach (var child in children)
            {
                var name = child.Name.LocalName;
                switch (name)
                {
                    case TextTagName:
                        text = child.Value;
                        break;
                    case OptionTagName:
                        var option = LoadImageOption(child);
                        allOptions.Add(option);
                        if (IsRightAnswer(child))
                        {
                            correctOptions.Add(option);
                        }
                        break;
                }
            }

            var question = new ImageQuestion(identifier, text, description, allOptions.ToArray(), correctOptions.ToArray());
            return question;
        }

        private TextOption LoadTextOption(XElement rootElement)
        {
            // The Value attribute is required; if it is missing, the .Value access throws
            // NullReferenceException.
            var content = rootElement.Attribute(ValueAttributeName).Value;
            var option = new TextOption(content);
            return option;
        }

        private ImageOption LoadImageOption(XElement rootElement)
        {
            // Path is resolved against the package directory set by LoadSurgeryData, so this works
            // only while a load is in progress.
            var path = rootElement.Attribute(PathAttributeName).Value;
            IFile imageFile;
            if (!_surgeryContent.TryGetFile(path, out imageFile))
            {
                throw new DataException(String.Format(lostFileMessage, path));
            }
            var image = new Image(imageFile);
            var option = new ImageOption(image);
            return option;
        }

        private static Field LoadField(XElement rootElement)
        {
            // OperatingField with Width and Height is required on the surgery root; both sizes
            // must fit UInt16, that is 0 to 65535.
            var operatingFieldElement = rootElement.Element(OperatingFieldTagName);
            var widthValue = operatingFieldElement.Attribute(WidthAttributeName).Value;
            var heightValue = operatingFieldElement.Attribute(HeightAttributeName).Value;
            var field = new Field(UInt16.Parse(widthValue), UInt16.Parse(heightValue));
            return field;
        }

        /// <summary>
        /// Collects the Point children in document order; an element with no points yields an empty
        /// list, which is passed on to the polygon types as it is.
        /// </summary>
        private static IList<Point> LoadLine(XElement rootElement)
        {
            var points = new List<Point>();
            var pointElements = rootElement.Elements(PointTagName);
            foreach (var pointElement in pointElements)
            {
                var xValue = pointElement.Attribute(XAttributeName).Value;
                var yValue = pointElement.Attribute(YAttributeName).Value;
                var point = new Point(UInt16.Parse(xValue), UInt16.Parse(yValue));
                points.Add(point);
            }
            return points;
        }

        /// <summary>
        /// A missing background file raises DataException with the path in the message.
        /// </summary>
        private Background LoadBackground(XElement rootElement)
        {
            var filePath = LoadValue(rootElement, BackgroundTagName, PathAttributeName);
            IFile backgroundFile;
            if (!_surgeryContent.TryGetFile(filePath, out backgroundFile))
            {
                throw new DataException(String.Format(lostFileMessage, filePath));
            }
            var image = new Image(backgroundFile);
            var backround = new Background(image);
            return backround;
        }

        private Animation LoadAnimation(XElement rootElement)
        {
            // An action without an Animation element gets null and no animation directory is
            // looked up.
            var animationElement = rootElement.Element(AnimationTagName);
            if (animationElement == null)
            {
                return null;
            }
            // Path and FrameRate are both optional attributes here.
            var path = LoadAttributeValue(animationElement, PathAttributeName);
            var frameRateDescription = LoadAttributeValue(animationElement, FrameRateAttributeName);
            // Example: with AnimationFrameRate Value="25" on the root, an Animation with
            // FrameRate="12.5" runs at 12.5, and one without the attribute runs at 25.
            var frameRate = frameRateDescription != null
                ? Double.Parse(frameRateDescription, System.Globalization.CultureInfo.InvariantCulture)
                : _generalAnimationFrameRate;
            var lastFrameExposureDescription = LoadAttributeValue(animationElement, LastFrameExposureAttributeName);
            // LastFrameExposure stays null when it is not given, and the null is passed on to
            // AnimationHandler.
            double? lastFrameExposure = lastFrameExposureDescription != null
                ? Double.Parse(lastFrameExposureDescription, System.Globalization.CultureInfo.InvariantCulture)
                : (double?)null;
            Dictionary<string, double> exposures = null;
            // Exposures are built only when the Animation has child elements; otherwise null is
            // passed. Every child counts as a frame, whatever its tag.
            if (animationElement.HasElements)
            {
                var frameElements = animationElement.Elements();
                exposures = new Dictionary<string, double>();
                foreach (var frameElement in frameElements)
                {
                    var name = LoadAttributeValue(frameElement, NameAttributeName);
                    // Double.Parse here and above uses the invariant culture, so the decimal
                    // separator in the file is a dot on any machine.
                    var frameExposure = Double.Parse(LoadAttributeValue(frameElement, FrameExposureAttributeName), System.Globalization.CultureInfo.InvariantCulture);
                    // Dictionary.Add throws ArgumentException for two frames with the same Name
                    // and ArgumentNullException for a frame without a Name; a frame without
                    // Exposure fails in Double.Parse with ArgumentNullException.
                    exposures.Add(name, frameExposure);
                }
            }
            IDirectory animationDirectory = null;
            // The result of TryGetDirectory is not checked, so a missing animation folder raises
            // no DataException here, unlike backgrounds and image options; the handler receives
            // whatever the lookup leaves in the variable.
            _surgeryContent.TryGetDirectory(path, out animationDirectory);
            var animationHandler = new AnimationHandler(animationDirectory, exposures, frameRate, lastFrameExposure);
            var animation = animationHandler.Load();
            return animation;
        }

        private Instrument[] GetInstruments(XElement rootElement)
        {
            // A capacity of 2 fits the active instrument plus an optional alternative, with the
            // active one always first.
            var instruments = new List<Instrument>(2);
            var activeInstrument = GetInstrument(rootElement, InstrumentIdAttributeName);
            instruments.Add(activeInstrument);
            // The alternative is added only when its attribute is present and resolves to an
            // instrument.
            var alternativeInstrument = GetInstrument(rootElement, AlternativeInstrumentIdAttributeName);
            if (alternativeInstrument != null)
            {
                instruments.Add(alternativeInstrument);
            }
            return instruments.ToArray();
        }

        private Instrument GetInstrument(XElement rootElement, string attributeName)
        {
            // A missing attribute yields null rather than an error.
            var instrumentIdAttribute = rootElement.Attribute(attributeName);
            if (instrumentIdAttribute == null)
            {
                return null;
            }

            var instrumentId = instrumentIdAttribute.Value;
            // An attribute that is present but empty counts as a data error, and the message
            // includes the element's XML.
            if (String.IsNullOrEmpty(instrumentId))
            {
                throw new DataException(String.Format("Не допустим пустой Id инструмента.\n{0}", rootElement));
            }

            Instrument instrument;
            // An unknown id fails the whole load.
            if (!_instrumentDictionary.TryGetValue(instrumentId, out instrument))
            {
                throw new DataException(String.Format("Не найден инструмент с id='{0}'.", instrumentId));
            }

            return instrument;
        }

        private static LineAccuracyRatio LoadLineCongruityRatio(XElement rootElement)
        {
            // The element is optional; when present, StartPointRatio, LineRatio and EndPointRatio
            // are all required, and each must parse as UInt16.
            var congruityDescriptionElement = rootElement.Element(LineAccuracyRatioTagName);
            if (congruityDescriptionElement != null)
            {
                var startPointRatio = congruityDescriptionElement.Attribute(StartPointRatioAttributeName).Value;
                var lineRatio = congruityDescriptionElement.Attribute(LineRatioAttributeName).Value;
                var endPointRatio = congruityDescriptionElement.Attribute(EndPointRatioAttributeName).Value;
                var accuracyRatio = new LineAccuracyRatio(UInt16.Parse(startPointRatio),
                                                          UInt16.Parse(lineRatio), UInt16.Parse(endPointRatio));
                return accuracyRatio;
            }
            return null;
        }

        private static ClosedLineAccuracyRatio LoadContourCongruityRatio(XElement rootElement)
        {
            // The element is optional; when present, JointRatio and LineRatio are required UInt16
            // values.
            var congruityDescriptionElement = rootElement.Element(ContourAccuracyRatioTagName);
            if (congruityDescriptionElement != null)
            {
                var jointRatio = congruityDescriptionElement.Attribute(JointRatioAttributeName).Value;
                var lineRatio = congruityDescriptionElement.Attribute(LineRatioAttributeName).Value;
                var contourCongruityRatio = new ClosedLineAccuracyRatio(UInt16.Parse(jointRatio), UInt16.Parse(lineRatio));
                return contourCongruityRatio;
            }
            return null;
        }

        private static double? LoadDoubleValue(XElement rootElement, string elementName)
        {
            // Reads a number from the Value attribute of the named child and returns null when the
            // child or the attribute is absent. Example: a Threshold child with Value="0.75"
            // yields 0.75.
            var valueDescription = LoadValue(rootElement, elementName, ValueAttributeName);
            if (valueDescription != null)
            {
                var value = Double.Parse(valueDescription, System.Globalization.CultureInfo.InvariantCulture);
                return value;
            }
            return null;
        }

        /// <summary>
        /// Returns null when either the child element or its attribute is absent, which lets
        /// callers treat optional settings the same way.
        /// </summary>
        private static string LoadValue(XElement rootElement, string elementName, string attributeName)
        {
            var childElement = rootElement.Element(elementName);
            if (childElement != null)
            {
                return LoadAttributeValue(childElement, attributeName);
            }
            return null;
        }

        /// <summary>
        /// Returns the element's text, which XElement.Value builds from all descendant text nodes,
        /// or null if the element is missing.
        /// </summary>
        private static string LoadValue(XElement rootElement, string elementName)
        {
            var valueElement = rootElement.Element(elementName);
            return valueElement == null ? null : valueElement.Value;
        }

        private static string LoadAttributeValue(XElement rootElement, string attributeName)
        {
            var attribute = rootElement.Attribute(attributeName);
            if (attribute == null)
            {
                return null;
            }
            return attribute.Value;
        }

        private static bool IsRightAnswer(XElement rootElement)
        {
            // An option without IsRight counts as a wrong answer; a value that is present must be
            // parseable by Boolean.Parse.
            var attribute = rootElement.Attribute(IsRightAttributeName);
            return attribute != null && Boolean.Parse(attribute.Value);
        }

        #endregion 'Private' sector
    }
}
