/*
 * Serves as the base for form elements that have a banner and an area rectangle, visible variants
 * of both, an anchor point, and an array of drawing-function lists. SaveHeader and LoadHeader
 * write and read the four rectangles and the anchor in one fixed order. SaveFunctions and
 * LoadFunctions handle one function list per FunctionGroup, from DrawBanner through DrawFields,
 * also in a fixed order. Each list is stored as a count, then each function's id and its parameter
 * values without type tags. On load the types come from the FormFunction built for that id, so
 * saved parameters must match that layout position by position.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

using NORLETEC.Framework.Utilities;
using NORLETEC.Framework.InteropServices;
using NORLETEC.Framework.Forms.Collections;

namespace NORLETEC.Framework.Forms
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal abstract class FormVisualObject : FormObject, IFormVisualObject
    {
        private Rectangle _bannerRect;
        private Rectangle _areaRect;
        private Rectangle _visibleAreaRect;
        private Rectangle _visibleBannerRect;
        private Point _anchor;
        private Point _saveAnchor;

        /// <summary>
        /// The array is indexed by (int)FunctionGroup, and its slots start out null. LoadFuncVector
        /// fills a slot. SaveFuncVector writes an empty count for a null slot.
        /// </summary>
        private FormFunctionCollection[] _formFunctions = new FormFunctionCollection[9];

        #region Public Properties
        public Rectangle BannerRect
        {
            get
            {
                return _bannerRect;
            }
            set
            {
                _bannerRect = value;
            }
        }

        public Rectangle AreaRect
        {
            get
            {
                return _areaRect;
            }
            set
            {
                _areaRect = value;
            }
        }

        /// <summary>
        /// The field is changed in place. Rectangle is a struct, so setting Width through the
        /// AreaRect property would only change a copy.
        /// </summary>
        public int AreaWidth
        {
            get
            {
                return _areaRect.Width;
            }
            set
            {
                _areaRect.Width = value;
            }
        }

        public Rectangle VisibleAreaRect
        {
            get
            {
                return _visibleAreaRect;
            }
            set
            {
                _visibleAreaRect = value;
            }
        }

        public Rectangle VisibleBannerRect
        {
            get
            {
                return _visibleBannerRect;
            }
            set
            {
                _visibleBannerRect = value;
            }
        }

        public Point Anchor
        {
            get
            {
                return _anchor;
            }
            set
            {
                _anchor = value;
            }
        }

        /// <summary>
        /// The array itself is returned, so callers can read and replace individual slots.
        /// </summary>
        public FormFunctionCollection[] FormFunctions
        {
            get
            {
                return _formFunctions;
            }
        }

        #endregion

        /// <summary>
        /// All rectangles start empty and the anchor starts at the origin. The saved anchor keeps
        /// its default value and every function slot stays null until loaded or assigned.
        /// </summary>
        public FormVisualObject(int id, string name)
            : base(id, name)
        {
            _bannerRect = new Rectangle(0, 0, 0, 0);
            _areaRect = new Rectangle(0, 0, 0, 0);
            _visibleAreaRect = new Rectangle(0, 0, 0, 0);
            _visibleBannerRect = new Rectangle(0, 0, 0, 0);
            _anchor = new Point(0, 0);
        }

        #region Saving and Loading
        /// <summary>
        /// Stores a point separate from Anchor. SaveHeader does not write this value; the
        /// parameterless overload below reads it back.
        /// </summary>
        public void SaveAnchor(Point pt)
        {
            _saveAnchor = pt;
        }

        public Point SaveAnchor()
        {
            return _saveAnchor;
        }

        /// <summary>
        /// Each coordinate is assigned to the field directly because the rectangles are structs.
        /// </summary>
        public void SetArea(int l, int t, int w, int h)
        {
            _areaRect.X = l;
            _areaRect.Y = t;
            _areaRect.Width = w;
            _areaRect.Height = h;
        }

        public void SetBanner(int l, int t, int w, int h)
        {
            _bannerRect.X = l;
            _bannerRect.Y = t;
            _bannerRect.Width = w;
            _bannerRect.Height = h;
        }

        public void SetVisibleArea(int l, int t, int w, int h)
        {
            _visibleAreaRect.X = l;
            _visibleAreaRect.Y = t;
            _visibleAreaRect.Width = w;
            _visibleAreaRect.Height = h;
        }

        public void SetVisibleBanner(int l, int t, int w, int h)
        {
            _visibleBannerRect.X = l;
            _visibleBannerRect.Y = t;
            _visibleBannerRect.Width = w;
            _visibleBannerRect.Height = h;
        }

        public void SetAnchor(int x, int y)
        {
            _anchor.X = x;
            _anchor.Y = y;
        }

        /// <summary>
        /// Must mirror SaveHeader exactly: banner, area, visible area, visible banner, then anchor.
        /// </summary>
        public bool LoadHeader(Stream stream)
        {
            _bannerRect = ReadRectangle(stream);
            _areaRect = ReadRectangle(stream);
            _visibleAreaRect = ReadRectangle(stream);
            _visibleBannerRect = ReadRectangle(stream);
            _anchor = ReadPoint(stream);

            return true;
        }

        public bool SaveHeader(BinaryWriter writer)
        {
            WriteRectangle(_bannerRect, writer);
            WriteRectangle(_areaRect, writer);
            WriteRectangle(_visibleAreaRect, writer);
            WriteRectangle(_visibleBannerRect, writer);
            WritePoint(_anchor, writer);

            return true;
        }

        /// <summary>
        /// Groups are written in enum order from DrawBanner to DrawFields, and LoadFunctions reads
        /// them back in the same order.
        /// </summary>
        public bool SaveFunctions(BinaryWriter writer)
        {
            for (FunctionGroup type = FunctionGroup.DrawBanner; type <= FunctionGroup.DrawFields; type++)
            {
                SaveFuncVector(_formFunctions[(int)type], writer);
            }

            return true;
        }

        public bool SaveFuncVector(FormFunctionCollection code, BinaryWriter writer)
        {
            // A missing list is written as m_nEmptyInt in the count position, and LoadFuncVector
            // reads it back as that list's function count.
            if (code == null)
            {
                writer.Write(m_nEmptyInt);

                return true;
            }

            writer.Write(code.Count);

            for (int i = 0; i < code.Count; i++)
            {
                FormFunction formFunction = (FormFunction)code[i];

                // Output function token
                writer.Write((int)formFunction.Type);

                // Parameters are written in their stored order with no type marker. Each Params
                // entry therefore has to carry the type that the loader expects at that position.
                for (int nParam = 0; nParam < formFunction.Params.Length; nParam++)
                {
                    // A parameter type not listed here writes nothing to the stream.
                    switch (formFunction.Params[nParam].Type)
                    {
                        case ParameterId.Int:
                        case ParameterId.LineType:
                        case ParameterId.Orientation:
                        case ParameterId.InversionType:
                        case ParameterId.JustifyType:
                        case ParameterId.BoxType:
                        case ParameterId.BannerType:
                        case ParameterId.FontType:
                        case ParameterId.FontStyle:
                        case ParameterId.FontWarp:
                        case ParameterId.IntVMI:
                        case ParameterId.IntHMI:
                        case ParameterId.IntLMargin:
                            // All of these ids are stored as 32-bit integers. Value is unboxed to
                            // int, so it must hold a boxed int or the cast throws.
                            writer.Write((int)formFunction.Params[nParam].Value);
                            break;

                        case ParameterId.String:
                            WriteString((string)(formFunction.Params[nParam].Value), writer);
                            break;

                        // A bitmap parameter may hold either a Bitmap or a string, each sent to
                        // its own WriteBitmap overload. Any other value raises FormException.
                        case ParameterId.Bitmap:
                            if (formFunction.Params[nParam].Value is Bitmap)
                            {
                                WriteBitmap((Bitmap)(formFunction.Params[nParam].Value), writer);
                            }
                            else if (formFunction.Params[nParam].Value is String)
                            {
                                WriteBitmap((String)(formFunction.Params[nParam].Value), writer);
                            }
                            else
                            {
                                throw new FormException("Unknown parameter type for ParameterId.Bitmap");
                            }

                            break;

                        case ParameterId.LogFont:
                            WriteLogFont((LOGFONT)(formFunction.Params[nParam].Value), writer);
                            break;
                    }
                }
            }

            return true;
        }

        public void LoadFunctions(Stream stream)
        {
            for (FunctionGroup type = FunctionGroup.DrawBanner; type <= FunctionGroup.DrawFields; type++)
            {
                LoadFuncVector(ref _formFunctions[(int)type], stream);
            }
        }

        /// <summary>
        /// An existing collection is cleared and reused rather than replaced, so other references
        /// to it see the reloaded contents. A null slot gets a new collection through the ref
        /// parameter.
        /// </summary>
        public void LoadFuncVector(ref FormFunctionCollection codeVector, Stream stream)
        {
            if (codeVector == null)
            {
                codeVector = new FormFunctionCollection();
            }
            else
            {
                codeVector.Clear();
            }

            try
            {
                int nFuncCount = ReadInt32(stream);

                for (int nFunction = 0; nFunction < nFuncCount; nFunction++)
                {
                    int type = ReadInt32(stream);
                    // The stored integer is cast to FormFunctionId without any range check.
                    FormFunctionId funcType = (FormFunctionId)type;

                    FormFunction function = new FormFunction(funcType);

                    // The number of parameters and their types come from the FormFunction built
                    // for this id, not from the stream.
                    int nParamCount = function.ParamCount;

                    for (int nParam = 0; nParam < nParamCount; nParam++)
                    {
                        ParameterId paramType = function.GetParamType(nParam);

                        switch (paramType)
                        {
                            case ParameterId.Int:
                            case ParameterId.LineType:
                            case ParameterId.Orientation:
                            case ParameterId.InversionType:
                            case ParameterId.JustifyType:
                            case ParameterId.BoxType:
                            case ParameterId.BannerType:
                            case ParameterId.FontType:
                            case ParameterId.FontStyle:
                            case ParameterId.FontWarp:
                            case ParameterId.IntVMI:
                            case ParameterId.IntHMI:
                            case ParameterId.IntLMargin:
                                function.Params[nParam] = new FunctionParam(paramType, ReadInt32(stream));
                                break;

                            case ParameterId.String:
                                function.Params[nParam] = new FunctionParam(paramType, ReadString(stream));
                                break;

                            case ParameterId.LogFont:
                                function.Params[nParam] = new FunctionParam(paramType, ReadLogFont(stream));
                                break;

                            case ParameterId.Bitmap:
                                function.Params[nParam] = new FunctionParam(paramType, ReadBitmap(stream));
                                break;

                            // Unlike saving, which writes nothing for an unknown type, loading
                            // stops with FormException.
                            default:
                                throw new FormException("Invalid parameter type in LoadFuncVector");
                        }
                    }

                    codeVector.Add(function);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

       /// <summary>
       /// Returns null for a group whose slot was never loaded or assigned.
       /// </summary>
       protected FormFunctionCollection GetCodeVector(FunctionGroup group)
       {
           return _formFunctions[(int)group];
       }
    }
}
