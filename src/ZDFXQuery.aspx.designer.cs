#pragma warning disable 1591

namespace BraraRia.SalesQuote {
    
    
    public partial class ZDFXQuery {
        
        /// <summary>
        /// QueryTalbe 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Table QueryTalbe;
        
        /// <summary>
        /// GtLabel7 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel7;
        
        /// <summary>
        /// cbxZDLX 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtCheckedDropDownList cbxZDLX;
        
        /// <summary>
        /// GtLabel3 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel3;
        
        /// <summary>
        /// txtBZBJDH 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox txtBZBJDH;
        
        /// <summary>
        /// GtLabel1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel1;
        
        /// <summary>
        /// txtZCBJDH 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox txtZCBJDH;
        
        /// <summary>
        /// GtLabel10 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel10;
        
        /// <summary>
        /// cbxWFState 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtCheckedDropDownList cbxWFState;
        
        /// <summary>
        /// lblJ 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel lblJ;
        
        /// <summary>
        /// txtND 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtNumTextBox txtND;
        
        /// <summary>
        /// lblN 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel lblN;
        
        /// <summary>
        /// GtLabel2 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel2;
        
        /// <summary>
        /// datBJRQS 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtDateTimeTextBox datBJRQS;
        
        /// <summary>
        /// GtLabel4 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel4;
        
        /// <summary>
        /// datBJRQZ 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtDateTimeTextBox datBJRQZ;
        
        /// <summary>
        /// GtLabel5 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel5;
        
        /// <summary>
        /// txtKH 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox txtKH;
        
        /// <summary>
        /// GtLabel11 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel11;
        
        /// <summary>
        /// txtKHLXR 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox txtKHLXR;
        
        /// <summary>
        /// GtLabel13 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel13;
        
        /// <summary>
        /// txtKHDH 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox txtKHDH;
        
        /// <summary>
        /// GtLabel6 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel6;
        
        /// <summary>
        /// txtXM 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox txtXM;
        
        /// <summary>
        /// GtLabel8 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel8;
        
        /// <summary>
        /// txtTXY 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox txtTXY;
        
        /// <summary>
        /// GtLabel12 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel12;
        
        /// <summary>
        /// cbxBJFL 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtComboBox cbxBJFL;
        
        /// <summary>
        /// tdBAXMKH 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TableRow tdBAXMKH;
        
        /// <summary>
        /// lblBAXMKH 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel lblBAXMKH;
        
        /// <summary>
        /// txtBAXMKH 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox txtBAXMKH;
        
        /// <summary>
        /// tdBACKRQ 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TableRow tdBACKRQ;
        
        /// <summary>
        /// lblBACKRQ 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel lblBACKRQ;
        
        /// <summary>
        /// datBACKRQ 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtDateTimeTextBox datBACKRQ;
        
        /// <summary>
        /// tdBAXMXSY 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TableRow tdBAXMXSY;
        
        /// <summary>
        /// lblBAXMTXY 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel lblBAXMTXY;
        
        /// <summary>
        /// txtBAXMTXY 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox txtBAXMTXY;
        
        /// <summary>
        /// chkPCXTBJD 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtCheckBox chkPCXTBJD;
        
        /// <summary>
        /// GtLabel9 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel9;
        
        /// <summary>
        /// chkBJY 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtCheckedDropDownList chkBJY;
        
        /// <summary>
        /// chkBJRQDX 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtCheckBox chkBJRQDX;
        
        /// <summary>
        /// GtLabel14 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel GtLabel14;
        
        /// <summary>
        /// chkPXYXJ 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtCheckedDropDownList chkPXYXJ;
        
        /// <summary>
        /// chkYFK 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtCheckBox chkYFK;
        
        /// <summary>
        /// lblSFYXXG 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel lblSFYXXG;
        
        /// <summary>
        /// HidBJDSFYXXG 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox HidBJDSFYXXG;
        
        /// <summary>
        /// lblZDYY 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtLabel lblZDYY;
        
        /// <summary>
        /// HidZDYY 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::BraraRia.N_CONTROL.gtTextBox HidZDYY;
    }
}
