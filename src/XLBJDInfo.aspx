<%@ Page Language="C#" MasterPageFile="~/stubs/MasterBDOBill.master" Inherits="BraraRia.SalesQuote.XLBJDInfo" %>
<%-- 线缆销售报价单 (quote card). Every control field of XLBJDInfo (src/XLBJDInfo.cs) has a control of that ID here;
     handlers are wired as listed in the wiring notes. pgBar.PageChanged/PageSizeChanged and the master's btnCopy are wired in code. --%>
<asp:Content ContentPlaceHolderID="CPHButton" runat="server">
<%-- ===== tool buttons: in the master's CPHButton, so their UniqueIDs are ctl00$CPHButton$<ID> as IsNonDetailOperation (XLBJDInfo.aspx.cs) expects ===== --%>
<asp:Table ID="CustomButton" runat="server" CellPadding="2" CellSpacing="0">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="btnMXOper" runat="server" Text="明细操作" OnClick="btnMXOper_Click" OnDropDown="btnMXOper_DropDown" OnMenuItemClick="btnMXOper_MenuItemClick" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtToolButton ID="quoteToolButton" runat="server" Text="报价" OnClick="btnBJ_Click" OnDropDown="btnBJ_DropDown" OnMenuItemClick="btnBJ_MenuItemClick" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtToolButton ID="btnMaterialCost" runat="server" Text="表价" OnClick="btnCLCB_Click" OnDropDown="btnCLCB_DropDown" OnMenuItemClick="btnCLCB_MenuItemClick" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtToolButton ID="btnPriceHistory" runat="server" Text="料价" OnClick="btnLJ_Click" OnDropDown="btnLJ_DropDown" OnMenuItemClick="btnLJ_MenuItemClick" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtToolButton ID="btnQuoteEntry" runat="server" Text="报价利润" OnClick="btnBJLR_Click" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtToolButton ID="btnZDFX" runat="server" Text="撞单分析" OnClick="btnZDFX_Click" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtToolButton ID="btnCLCYZD" runat="server" Text="材料用量指定" OnClick="btnCLCYZD_Click" OnDropDown="btnCLCYZD_DropDown" OnMenuItemClick="btnCLCYZD_MenuItemClick" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtToolButton ID="btnYLZDFP" runat="server" Text="用量指定审批" OnClick="btnYLZDFP_Click" OnDropDown="btnYLZDFP_DropDown" OnMenuItemClick="btnYLZDFP_MenuItemClick" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtToolButton ID="btnBJFK" runat="server" Text="单据反馈" OnClick="btnBJFK_Click" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtToolButton ID="btnBJCPJX" runat="server" Text="报价产品解析" />
    </asp:TableCell>
    <asp:TableCell>
      <div id="divAiButton" runat="server">
        <gt:gtToolButton ID="btnAIZXQK" runat="server" Text="AI执行情况" />
      </div>
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtButton ID="btnPFZP" runat="server" Text="盘费明细" OnClick="btnPFZP_Click" />
      <gt:gtButton ID="btnPFJE" runat="server" Text="盘费金额" OnClick="btnPFJE_Click" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
</asp:Content>

<asp:Content ContentPlaceHolderID="MainContent" runat="server">


<%-- ===== header (quote fields) ===== --%>
<table class="gtForm" cellpadding="2" cellspacing="0" style="width:100%">
  <tr>
    <td><gt:gtLabel ID="GtLabel1" runat="server" Text="报价单号" /></td>
    <td>
      <gt:gtTextBox ID="txtBJDID" runat="server" Width="130px" />
      <gt:gtButton ID="lblBJDID" runat="server" Text="..." />
    </td>
    <td><gt:gtLabel ID="lblBJRQ" runat="server" Text="报价日期" /></td>
    <td><gt:gtDateTimeTextBox ID="QuoteDate" runat="server" Width="120px" AutoPostBack="true" OnTextChanged="datBJRQ_TextChanged" /></td>
    <td><gt:gtLabel ID="lblBJFL" runat="server" Text="报价分类" /></td>
    <td><gt:gtComboBox ID="CategoryCombo" runat="server" Width="150px" AutoPostBack="true" OnSelectedIndexChanged="cbxBJFLID_SelectedIndexChanged" /></td>
    <td><gt:gtLabel ID="lblXSQYID" runat="server" Text="销售区域" /></td>
    <td><gt:gtComboBox ID="SalesAreaCombo" runat="server" Width="150px" /></td>
  </tr>
  <tr>
    <td>
      <asp:LinkButton ID="lblJGBID" runat="server" Text="价格表" OnClick="lblJGBID_Click" />
      <gt:gtLabel ID="lblJGBIDMH" runat="server" Text="：" />
    </td>
    <td><gt:gtComboBox ID="InstitutionCombo" runat="server" Width="150px" AutoPostBack="true" OnSelectedIndexChanged="cbxJGBID_SelectedIndexChanged" /></td>
    <td>
      <asp:LinkButton ID="CopperLink" runat="server" Text="铜价" OnClick="lblTJ_Click" />
      <gt:gtLabel ID="TopMaterialLabel" runat="server" Text="：" />
    </td>
    <td><gt:gtNumTextBox ID="CopperPrice" runat="server" Width="100px" AutoPostBack="true" OnTextChanged="txtTJ_TextChanged" /></td>
    <td>
      <asp:LinkButton ID="AluminumLink" runat="server" Text="铝价" OnClick="lblTJ_Click" />
      <gt:gtLabel ID="BottomMaterialLabel" runat="server" Text="：" />
    </td>
    <td>
      <gt:gtNumTextBox ID="AluminumPrice" runat="server" Width="100px" />
      <a id="aRefTLJ" runat="server" href="#" title="刷新铜铝价" onclick="var b=document.querySelector('[id$=btnRefTLJ]');if(b)b.click();return false;">刷新</a>
    </td>
    <td>
      <asp:LinkButton ID="lblZJE" runat="server" Text="总金额" OnClick="lblZJE_Click" />
      <gt:gtLabel ID="lbllblZJEMH" runat="server" Text="：" />
    </td>
    <td><gt:gtNumTextBox ID="TotalAmount" runat="server" Width="120px" ReadOnly="true" /></td>
  </tr>
  <tr id="trHQJCJY" runat="server">
    <td colspan="8" runat="server"><gt:gtLabel ID="lblHQJCJY" runat="server" /></td>
  </tr>
  <tr>
    <td>
      <gt:gtLabel ID="lblZZL" runat="server" Text="总重量" />
      <asp:LinkButton ID="linkZZL" runat="server" Text="总重量" OnClick="linkZZL_Click" />
      <gt:gtLabel ID="LinkZZLMH" runat="server" Text="：" />
    </td>
    <td id="Td1" runat="server">
      <gt:gtNumTextBox ID="TotalQuantity" runat="server" Width="100px" ReadOnly="true" />
      <gt:gtButton ID="ZlgzclsButton" runat="server" Text="重量规则材料" OnClick="lblZLGZCLS_Click" />
      <gt:gtLabel ID="Kb1Label" runat="server" Text="&nbsp;" />
    </td>
    <td>
      <gt:gtLabel ID="lblSYDWID" runat="server" Text="使用单位" />
      <asp:LinkButton ID="linkSYDWID" runat="server" Text="使用单位" OnClick="linkSYDWID_Click" />
      <gt:gtLabel ID="linkSYDWIDMH" runat="server" Text="：" />
    </td>
    <td>
      <gt:gtComboBox ID="SalesUnitComboBox" runat="server" Width="150px" AutoPostBack="true" OnSelectedIndexChanged="cbxSYDWID_SelectedIndexChanged" />
      <gt:gtComboBox ID="cbxKHID" runat="server" Width="150px" />
    </td>
    <td><gt:gtLabel ID="lblXSJL" runat="server" Text="销售经理" /></td>
    <td><gt:gtComboBox ID="SalesManagerCombo" runat="server" Width="150px" AutoPostBack="true" OnSelectedIndexChanged="cbxXSJLMC_SelectedIndexChanged" /></td>
    <td><gt:gtLabel ID="lblXSBMID" runat="server" Text="销售部门" /></td>
    <td><gt:gtComboBox ID="SalesDeptCombo" runat="server" Width="150px" /></td>
  </tr>
  <tr>
    <td>
      <gt:gtLabel ID="lblKH" runat="server" Text="客户" />
      <asp:LinkButton ID="linkKH" runat="server" Text="客户" OnClick="linkKH_Click" />
      <gt:gtLabel ID="linkKHMH" runat="server" Text="：" />
    </td>
    <td colspan="3">
      <gt:gtTextBox ID="txtKHID" runat="server" Width="100px" AutoPostBack="true" OnTextChanged="txtKHID_TextChanged" />
      <gt:gtTextBox ID="CustomerCode" runat="server" Width="250px" OnTextChanged="txtKH_TextChanged" onkeyup="edtKeyUp(this, idSel)" />
      <div id="idSel" style="position:absolute; display:none; z-index:10"><select id="lstUSR" size="8" style="width:250px" onclick="lstUSRClick()"></select><input type="hidden" id="btnSel" /></div>
    </td>
    <td><gt:gtLabel ID="lblTXY" runat="server" Text="推荐员" /></td>
    <td>
      <gt:gtComboBox ID="ReferrerCombo" runat="server" Width="150px" AutoPostBack="true" OnSelectedIndexChanged="cbxTXY_SelectedIndexChanged" />
    </td>
    <td><gt:gtLabel ID="lblKHLXR" runat="server" Text="联系人" /></td>
    <td><gt:gtTextBox ID="ContactNameBox" runat="server" Width="120px" AutoPostBack="true" OnTextChanged="txtKHLXR_OnTextChanged" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="lblLXDH" runat="server" Text="联系电话" /></td>
    <td><gt:gtTextBox ID="PhoneBox" runat="server" Width="130px" /></td>
    <td>
      <gt:gtLabel ID="lblFKQXNR" runat="server" Text="付款期限" />
      <asp:LinkButton ID="linkFKQXNR" runat="server" Text="付款期限" OnClick="linkFKQXNR_Click" />
      <gt:gtLabel ID="linkFKQXNRMH" runat="server" Text="：" />
    </td>
    <td>
      <gt:gtTextBox ID="txtFKQXNR" runat="server" Width="150px" />
      <gt:gtComboBox ID="PaymentTermCombo" runat="server" Width="150px" AutoPostBack="true" OnSelectedIndexChanged="cbxFKQXNR_SelectedIndexChanged" />
      <gt:gtButton ID="lblFKQXTJB" runat="server" Text="付款期限调价表" OnClick="lblFKQXTJB_OnClientClick" />
    </td>
    <td>
      <gt:gtLabel ID="lblKHDH" runat="server" Text="客户单号" />
      <asp:LinkButton ID="linkKHDH" runat="server" Text="客户单号" OnClick="linkKHDH_Click" />
      <gt:gtLabel ID="linkKHDHMH" runat="server" Text="：" />
    </td>
    <td><gt:gtTextBox ID="txtKHDH" runat="server" Width="150px" /></td>
    <td>
      <asp:LinkButton ID="lblPJLX" runat="server" Text="票据类型" OnClick="lblPJLX_Click" />
      <gt:gtLabel ID="lblPJLXMH" runat="server" Text="：" />
    </td>
    <td><gt:gtComboBox ID="BillTypeComboBox" runat="server" Width="150px" AutoPostBack="true" OnSelectedIndexChanged="cbxPJLX_SelectedIndexChanged" /></td>
  </tr>
  <tr>
    <td>
      <gt:gtLabel ID="lblXM" runat="server" Text="项目" />
      <asp:LinkButton ID="linkXM" runat="server" Text="项目" OnClick="linkXM_Click" />
      <gt:gtLabel ID="linkXMMH" runat="server" Text="：" />
    </td>
    <td colspan="3">
      <gt:gtTextBox ID="txtXM" runat="server" Width="380px" OnTextChanged="txtXM_OnTextChanged" onkeyup="edtKeyUp2(this, idSel2)" />
      <div id="idSel2" style="position:absolute; display:none; z-index:10"><select id="lstUSR2" size="8" style="width:380px" onclick="lstUSR2Click()"></select><input type="hidden" id="btnSel2" /></div>
    </td>
    <td><gt:gtLabel ID="lblXXDZ" runat="server" Text="详细地址" /></td>
    <td colspan="3">
      <gt:gtComboBox ID="cbxKHSZDPRO" runat="server" Width="100px" AutoPostBack="true" OnSelectedIndexChanged="cbxKHSZDPRO_OnSelectedIndexChanged" />
      <gt:gtComboBox ID="cbxKHSZDCITY" runat="server" Width="100px" AutoPostBack="true" OnSelectedIndexChanged="cbxKHSZDCITY_OnSelectedIndexChanged" />
      <gt:gtComboBox ID="cbxKHSZDCOUNTY" runat="server" Width="100px" />
      <gt:gtTextBox ID="txtXXDZ" runat="server" Width="200px" onkeyup="edtKeyUp3(this, idSel3)" />
      <div id="idSel3" style="position:absolute; display:none; z-index:10"><select id="lstUSR3" size="8" style="width:200px" onclick="lstUSR3Click()"></select><input type="hidden" id="btnSel3" /></div>
    </td>
  </tr>
  <tr>
    <td>
      <asp:LinkButton ID="lblFKSM" runat="server" Text="付款说明" OnClick="lblFKSM_Click" />
      <gt:gtLabel ID="lblFKSMMH" runat="server" Text="：" />
    </td>
    <td colspan="3"><gt:gtTextBox ID="txtFKSM" runat="server" Width="380px" /></td>
    <td><gt:gtLabel ID="lblWPID" runat="server" Text="流程状态" /></td>
    <td><gt:gtTextBox ID="txtLCZT" runat="server" Width="150px" ReadOnly="true" /></td>
    <td><gt:gtLabel ID="lblLRL" runat="server" Text="利润率(%)" /></td>
    <td><gt:gtNumTextBox ID="ProfitRate" runat="server" Width="100px" ReadOnly="true" /></td>
  </tr>
  <tr id="SupplierRow" runat="server">
    <td runat="server"><gt:gtLabel ID="lblYSJDID" runat="server" Text="运输节点" /></td>
    <td runat="server"><gt:gtComboBox ID="BudgetNodeCombo" runat="server" Width="150px" AutoPostBack="true" OnSelectedIndexChanged="cbxYSJDID_SelectedIndexChanged" /></td>
    <td runat="server"><gt:gtLabel ID="lblGYSID" runat="server" Text="承运商" /></td>
    <td runat="server"><gt:gtComboBox ID="SupplierCombo" runat="server" Width="150px" /></td>
    <td runat="server"><gt:gtLabel ID="lblYSFY" runat="server" Text="运输费用" /></td>
    <td runat="server"><gt:gtNumTextBox ID="txtYSFY" runat="server" Width="100px" /></td>
    <td runat="server" colspan="2"></td>
  </tr>
  <tr>
    <td>
      <asp:LinkButton ID="lblBZ" runat="server" Text="备注" OnClick="lblBZ_Click" />
      <gt:gtLabel ID="lblBZMH" runat="server" Text="：" />
    </td>
    <td colspan="3"><gt:gtTextBox ID="txtBZ" runat="server" Width="380px" /></td>
    <td><gt:gtLabel ID="lblCZJSXY" runat="server" Text="材质结算协议" /></td>
    <td><gt:gtComboBox ID="cbxCZJSXY" runat="server" Width="150px" /></td>
    <td><gt:gtLabel ID="lblFJS" runat="server" Text="附件数" /></td>
    <td><gt:gtNumTextBox ID="AttachmentCountBox" runat="server" Width="60px" ReadOnly="true" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="lblWHR" runat="server" Text="维护人" /></td>
    <td><gt:gtTextBox ID="txtWHR" runat="server" Width="130px" ReadOnly="true" /></td>
    <td><gt:gtLabel ID="lblWHSJ" runat="server" Text="维护时间" /></td>
    <td><gt:gtDateTime ID="datWHSJ" runat="server" Width="150px" ReadOnly="true" /></td>
    <td colspan="2">
      <gt:gtCheckBox ID="BaseQuoteCheck" runat="server" Text="含税" AutoPostBack="true" OnCheckedChanged="chkJZBJHS_CheckedChanged" />
      <gt:gtCheckBox ID="chkKQZYZDBS" runat="server" Text="跨区域指定标识" />
    </td>
    <td><gt:gtLabel ID="lblCZ" runat="server" Text="传真" /></td>
    <td><gt:gtTextBox ID="txtCZ" runat="server" Width="130px" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="lblBJSM" runat="server" Text="报价说明" /></td>
    <td colspan="7"><gt:gtTextBox ID="txtBJSM" runat="server" TextMode="MultiLine" Rows="2" Width="90%" /></td>
  </tr>
</table>

<%-- ===== additional information (附加信息) ===== --%>
<div id="divFJXXLabel" runat="server">
  <gt:gtLabel ID="lblFJXX" runat="server" Text="附加信息" />
  <gt:gtButton ID="btnShowFJXX" runat="server" Text="显示/隐藏" OnClick="btnShowFJXX_Click" />
</div>
<div id="AttachmentDiv" runat="server"></div>

<%-- ===== detail grid (XLXSBJDMX). The 31 columns below are the fixed ones (sConColumnsCount = 31);
     InitGrid appends the factor columns and 67 more (sAddColumnsCount) after them. ===== --%>
<div id="divBarQY" style="overflow:auto">
<gt:gtPager ID="pgBar" runat="server" />
<gt:gtAjaxGridView ID="QuoteDetailGrid" runat="server" Width="100%" CheckBox="true"
    OnCalculateField="QuoteDetailGrid_CalculateField"
    OnNewRecord="grdXLBJDMX_NewRecord"
    OnCopyRecord="grdXLBJDMX_CopyRecord"
    OnColumnFilter="grdXLBJDMX_ColumnFilter"
    OnGetDropListColumnItems="grdXLBJDMX_GetDropListColumnItems"
    OnGetDropDownColumnItems="grdXLBJDMX_GetDropDownColumnItems">
  <Columns>
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_BJDID" HeaderText="报价单号" Visible="false" ReadOnly="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_XH" HeaderText="序号" Visible="false" ReadOnly="true" EditType="NumberBox" NumberDecimalPlace="0" />
    <gt:gtAjaxGridViewColumn DataField="OLD_XLXSBJDMX_XH" HeaderText="原序号" Visible="false" ReadOnly="true" EditType="NumberBox" NumberDecimalPlace="0" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_XSSX" HeaderText="序号" Width="50px" EditType="NumberBox" NumberDecimalPlace="0" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_XLXHID" HeaderText="型号" Width="100px" EditType="DropDownList" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_XLGGID" HeaderText="规格" Width="100px" EditType="DropDownList" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLGGB_XLGGDW" HeaderText="线缆规格单位" Visible="false" ReadOnly="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_XLBZID" HeaderText="标准" Width="80px" EditType="DropDown" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLBZ_XLBZMS" HeaderText="线缆标准描述" Width="150px" Visible="false" EditType="DropDownList" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_DYDJID" HeaderText="电压等级" Width="80px" EditType="DropDown" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_XLYSID" HeaderText="颜色" Width="80px" EditType="DropDownList" CalculateField="true" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_WLID" HeaderText="物料ID" Width="100px" Visible="false" ReadOnly="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_ZHCPMLMC" HeaderText="组合产品目录名称" Width="150px" EditType="DropDownList" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_CPMLMC" HeaderText="产品目录名称" Width="120px" ReadOnly="true" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_BJCP" HeaderText="报价产品" Width="200px" ReadOnly="true" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_GYKH" HeaderText="工艺卡号" Width="100px" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_PWQDID" HeaderText="配网清单ID" Width="100px" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_PWQDWLMC" HeaderText="物料名称" Width="150px" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_PWQDMS" HeaderText="描述" Width="150px" />
    <gt:gtAjaxGridViewColumn DataField="XLWLXX" HeaderText="报价产品" Visible="false" ReadOnly="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_WGCPBZ" HeaderText="外购产品" Width="60px" EditType="CheckBox" CalculateField="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_JLDW" HeaderText="计量单位" Width="60px" EditType="DropDown" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_BJSL" HeaderText="报价数量" Width="80px" EditType="FloatEdit" NumberIsQuantity="true" CalculateField="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_BJDHQCLCB" HeaderText="报价单行情材料成本" Width="100px" EditType="FloatEdit" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_CLCB" HeaderText="价格表行情材料成本" Width="100px" EditType="FloatEdit" ReadOnly="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_JGBJJ" HeaderText="基价" Width="80px" EditType="FloatEdit" ReadOnly="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_JGBBJ" HeaderText="表价" Width="80px" EditType="FloatEdit" CalculateField="true" FilterColumn="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_JGBBJGXSJ" HeaderText="表价变更时间" Visible="false" ReadOnly="true" EditType="DateTimeEdit" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_LSJGBBJ" HeaderText="临时表价" Width="80px" EditType="FloatEdit" CalculateField="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_JMBGS" HeaderText="截面比公式" Width="100px" CalculateField="true" />
    <gt:gtAjaxGridViewColumn DataField="XLXSBJDMX_CJ" HeaderText="厂价核算" Width="80px" Visible="false" EditType="FloatEdit" ReadOnly="true" />
  </Columns>
</gt:gtAjaxGridView>
</div>

<%-- ===== hidden values and the buttons dialogs click when they close ===== --%>
<div style="display:none">
  <gt:gtButton ID="btnRefresh1" runat="server" Text="refresh" OnClick="btnOnlyRefresh_Click" />
  <gt:gtButton ID="btnReLoad" runat="server" Text="reload" OnClick="btnReLoad_Click" />
  <gt:gtButton ID="btnRefreshOper" runat="server" Text="refresh" OnClick="btnRefreshOper_Click" />
  <gt:gtButton ID="RefreshCostButton" runat="server" Text="refresh" OnClick="btnRefreshDRBJDMX_Click" />
  <gt:gtButton ID="btnRefreshWBBJD" runat="server" Text="refresh" OnClick="btnRefreshWBBJD_Click" />
  <gt:gtButton ID="btnRefreshBJDYZ" runat="server" Text="refresh" OnClick="btnRefreshBJDYZ_Click" />
  <gt:gtButton ID="btnRefreshYFYZ1" runat="server" Text="refresh" OnClick="btnRefreshYFYZ1_Click" />
  <gt:gtButton ID="btnRefreshYFYZ2" runat="server" Text="refresh" OnClick="btnRefreshYFYZ2_Click" />
  <gt:gtButton ID="btnRefreshYFYZ3" runat="server" Text="refresh" OnClick="btnRefreshYFYZ3_Click" />
  <gt:gtButton ID="btnRefreshBJSL" runat="server" Text="refresh" OnClick="btnRefreshBJSL_Click" />
  <gt:gtButton ID="btnRefreshJGBBJTZ" runat="server" Text="refresh" OnClick="btnRefreshJGBBJTZ_Click" />
  <gt:gtButton ID="btnRefreshJGBBJSC" runat="server" Text="refresh" OnClick="btnRefreshJGBBJSC_Click" />
  <gt:gtButton ID="btnRefreshBJSF" runat="server" Text="refresh" OnClick="btnRefreshBJSF_Click" />
  <gt:gtButton ID="btnRefreshBJXF" runat="server" Text="refresh" OnClick="btnRefreshBJXF_Click" />
  <gt:gtButton ID="btnRefreshBJJCL" runat="server" Text="refresh" OnClick="btnRefreshBJJCL_Click" />
  <gt:gtButton ID="btnRefreshLJJCL" runat="server" Text="refresh" OnClick="btnRefreshLJJCL_Click" />
  <gt:gtButton ID="btnRefreshBJXJ" runat="server" Text="refresh" OnClick="btnRefreshBJXJ_Click" />
  <gt:gtButton ID="btnRefreshBJPLTJ" runat="server" Text="refresh" OnClick="btnRefreshBJPLTJ_Click" />
  <gt:gtButton ID="btnRefreshPLTZBZ" runat="server" Text="refresh" OnClick="btnRefreshPLTZBZ_Click" />
  <gt:gtButton ID="btnCODECLASS" runat="server" Text="refresh" OnClick="btnCODECLASS_Click" />
  <gt:gtButton ID="btnRefreshYZZCheck" runat="server" Text="refresh" OnClick="btnRefreshYZZCheck_Click" />
  <gt:gtButton ID="btnRefTLJ" runat="server" Text="refresh" OnClick="btnRefTLJ_Click" />
  <gt:gtButton ID="RefreshPaymentTermButton" runat="server" Text="refresh" OnClick="btnRefreshFKQXTJB_Click" />

  <asp:TextBox ID="hidCustomer" runat="server" />
  <asp:TextBox ID="hidProject" runat="server" />
  <asp:TextBox ID="hidAddress" runat="server" />

  <gt:gtTextBox ID="txtTXY" runat="server" />
  <gt:gtTextBox ID="BjdFactorBox" runat="server" />
  <gt:gtTextBox ID="txtJZBJHS" runat="server" />
  <gt:gtTextBox ID="txtTJYSList" runat="server" />
  <gt:gtTextBox ID="txtJGBIDS" runat="server" />
  <gt:gtTextBox ID="ClassIdList" runat="server" />
  <gt:gtTextBox ID="txtBJLY" runat="server" />
  <gt:gtTextBox ID="txtYZWPIDList" runat="server" />
  <gt:gtTextBox ID="PriceRuleText" runat="server" />
  <gt:gtTextBox ID="SettlementMethod" runat="server" />
  <gt:gtTextBox ID="txtReadOnlyYZ" runat="server" />
  <gt:gtTextBox ID="BomFactorBox" runat="server" />
  <gt:gtTextBox ID="SalesAmountBox" runat="server" />
  <gt:gtTextBox ID="FsFactorBox" runat="server" />
  <gt:gtTextBox ID="txtZDWPIDList" runat="server" />
  <gt:gtTextBox ID="AdjustPriceBox" runat="server" />
  <gt:gtTextBox ID="AdjustBjdPathBox" runat="server" />
  <gt:gtNumTextBox ID="MinPriceMarkup" runat="server" />
  <gt:gtNumTextBox ID="RetailMarkup" runat="server" />
  <gt:gtTextBox ID="ApprovalFactorIdBox" runat="server" />
  <gt:gtTextBox ID="BzApprovalFactorIdBox" runat="server" />
  <gt:gtDateTime ID="EntryTimeBox" runat="server" />
  <gt:gtTextBox ID="txtFirstBJSL" runat="server" />
  <gt:gtTextBox ID="txtFirstJLDW" runat="server" />

  <asp:HiddenField ID="txtWHRID" runat="server" />
  <asp:HiddenField ID="txtZDZDLX" runat="server" />
  <asp:HiddenField ID="txtTXYold" runat="server" />
  <asp:HiddenField ID="txtWFID" runat="server" />
  <asp:HiddenField ID="txtWPID" runat="server" />
  <asp:HiddenField ID="txtWFINST" runat="server" />
  <asp:HiddenField ID="txtHANDLER" runat="server" />
  <asp:HiddenField ID="txtAWAITER" runat="server" />
  <asp:HiddenField ID="maxXH" runat="server" />
  <asp:HiddenField ID="ctrlState" runat="server" />
  <asp:HiddenField ID="txtCLHQJGBID" runat="server" />
  <asp:HiddenField ID="txtNEWBJDID" runat="server" />
  <asp:HiddenField ID="IsXjyFlag" runat="server" />
  <asp:HiddenField ID="IsSjyFlag" runat="server" />
  <asp:HiddenField ID="IsHjyFlag" runat="server" />
  <asp:HiddenField ID="CanCopyMX" runat="server" />
  <asp:HiddenField ID="txtXSSXFilter" runat="server" />
  <asp:HiddenField ID="txtXLXHIDFilter" runat="server" />
  <asp:HiddenField ID="txtXLGGIDFilter" runat="server" />
  <asp:HiddenField ID="txtXLBZIDFilter" runat="server" />
  <asp:HiddenField ID="txtDYDJIDFilter" runat="server" />
  <asp:HiddenField ID="txtXLYSIDFilter" runat="server" />
  <asp:HiddenField ID="txtBJCPFilter" runat="server" />
  <asp:HiddenField ID="txtCPMLFilter" runat="server" />
  <asp:HiddenField ID="ParentCategoryFilter" runat="server" />
  <asp:HiddenField ID="txtJGBBJFilter" runat="server" />
  <asp:HiddenField ID="MinPriceFilter" runat="server" />
  <asp:HiddenField ID="txtBZFilter" runat="server" />
  <asp:HiddenField ID="txtPLSZYZList" runat="server" />
  <asp:HiddenField ID="txtPLSZAll" runat="server" />
  <asp:HiddenField ID="txtPLSZJMBGS" runat="server" />
  <asp:HiddenField ID="txtBJSL" runat="server" />
  <asp:HiddenField ID="txtJGBBJTZ" runat="server" />
  <asp:HiddenField ID="UpwardRateField" runat="server" />
  <asp:HiddenField ID="DownwardRateField" runat="server" />
  <asp:HiddenField ID="txtTZZ" runat="server" />
  <asp:HiddenField ID="txtOLDTJ" runat="server" />
  <asp:HiddenField ID="txtOLDLJ" runat="server" />
  <asp:HiddenField ID="txtOLDBJDID" runat="server" />
  <asp:HiddenField ID="txtOLDBJDID2" runat="server" />
  <asp:HiddenField ID="txtPLSZBZID" runat="server" />
  <asp:HiddenField ID="RegionIdField" runat="server" />
  <asp:HiddenField ID="txtXMID" runat="server" />
  <asp:HiddenField ID="txtOLDXM" runat="server" />
  <asp:HiddenField ID="FieldCodeHidden" runat="server" />
  <asp:HiddenField ID="txtSMID" runat="server" />
  <asp:HiddenField ID="txtSQR" runat="server" />
  <asp:HiddenField ID="txtSQRGH" runat="server" />
  <asp:HiddenField ID="txtZDQRRGH" runat="server" />
  <asp:HiddenField ID="txtSQRID" runat="server" />
  <asp:HiddenField ID="txtSQRQ" runat="server" />
  <asp:HiddenField ID="txtYBJDIDS" runat="server" />
  <asp:HiddenField ID="txtZT" runat="server" />
  <asp:HiddenField ID="txtLogicValid" runat="server" />
  <asp:HiddenField ID="txtOldJGBID" runat="server" />
  <asp:HiddenField ID="txtRefOldJGBBJ" runat="server" />
  <asp:HiddenField ID="txtPTBB" runat="server" />
  <asp:HiddenField ID="PreviousCustomerId" runat="server" />
  <asp:HiddenField ID="PreviousCustomerName" runat="server" />
  <asp:HiddenField ID="txtFZBZ" runat="server" />
  <asp:HiddenField ID="txtBJSQDH" runat="server" />
  <asp:HiddenField ID="txtHidKHID" runat="server" />
  <asp:HiddenField ID="txtIsWebCtrl" runat="server" />
</div>

<%-- ===== called by the card's code after each render: Setblock/Setnone show or hide the additional information
     (ShowFJXX), resize fits the detail area (divBarQY) to the window ===== --%>
<script type="text/javascript">
function Setblock() { document.getElementById('<%= AttachmentDiv.ClientID %>').style.display = 'block'; }
function Setnone() { document.getElementById('<%= AttachmentDiv.ClientID %>').style.display = 'none'; }
function resize() {
  var d = document.getElementById('divBarQY');
  d.style.height = Math.max(150, document.documentElement.clientHeight - d.getBoundingClientRect().top - 10) + 'px';
}
</script>

<%-- ===== page script: a line whose model, spec, voltage, standard or unit changes gets its price-list values from the
     Ajax service XLBJDUtils.GetBJDMXBaseJG (with the header values the header handlers pass it) and, unless its name is
     locked (XLXSBJDMX_BJCPSD), its product name from GroupBJCPXX; the grid takes them as posted cells, and the changed
     list price (XLXSBJDMX_JGBBJ) raises its CalculateField, which prices the line. ===== --%>
<script type="text/javascript">
function xlbjdAjax(method, args) {
  var x = new XMLHttpRequest();
  x.open('POST', '../stubs/Ajax.ashx', false);
  x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
  x.send('service=XLBJDUtils&method=' + method + '&args=' + encodeURIComponent(JSON.stringify(args)));
  return JSON.parse(x.responseText);
}
function xlbjdHeader(id) {
  var c = document.querySelector('[id$=_' + id + ']');
  return !c ? '' : c.type == 'checkbox' ? c.checked : c.value.trim();
}
function xlbjdCell(tr, field) {
  var heads = tr.closest('table').rows[0].cells;
  for (var i = 0; i < heads.length; i++)
    if (heads[i].getAttribute('data-field') == field) {
      var c = tr.cells[i].querySelector('input:not([type=hidden]),select');
      return !c ? tr.cells[i].textContent.trim() : c.type == 'checkbox' ? (c.checked ? 'Y' : 'N') : c.value.trim();
    }
  var h = tr.querySelector('td[hidden][data-field="' + field + '"]');
  return h ? h.textContent.trim() : '';
}
function xlbjdSetCell(tr, name, value) {
  var c = document.getElementsByName(name)[0];
  if (!c) { c = document.createElement('input'); c.type = 'hidden'; c.name = name; tr.cells[0].appendChild(c); }
  c.value = value;
}
document.addEventListener('change', function (e) {
  var m = /^(.*QuoteDetailGrid)\$(\d+)\$XLXSBJDMX_(XLXHID|XLGGID|DYDJID|XLBZID|JLDW)$/.exec(e.target.name || '');
  if (!m) return;
  var tr = e.target.closest('tr'), row = m[1] + '$' + m[2] + '$';
  var v = function (f) { return xlbjdCell(tr, 'XLXSBJDMX_' + f); };
  var bjfl = xlbjdAjax('GetBJFLXX', [xlbjdHeader('CategoryCombo')]);
  var jg = xlbjdAjax('GetBJDMXBaseJG', [xlbjdHeader('txtBJDID'), xlbjdHeader('QuoteDate'), xlbjdHeader('BaseQuoteCheck'), <%= SalesDecimalPlaces %>,
    xlbjdHeader('CopperPrice'), xlbjdHeader('AluminumPrice'), '<%= GetOption(100860000, "BJU003") %>', '<%= GetOption(100860000, "BJU018") %>',
    xlbjdHeader('InstitutionCombo'), xlbjdHeader('txtBJLY'), xlbjdHeader('ClassIdList'), xlbjdHeader('CategoryCombo'),
    bjfl.QuoteAcquireSource, bjfl.InvestMaterialFetch, bjfl.SubstituteMaterialId, bjfl.LinkedMaterialId,
    v('XLXHID'), v('XLGGID'), v('XLBZID').split('|')[0], v('DYDJID'), v('JLDW'), v('BJLY'), v('WGCPBZ'),
    v('JGBBJ'), v('JGBJJ'), v('CLCB'), v('BJDHQCLCB')]);
  for (var f in jg) xlbjdSetCell(tr, row + f, jg[f]);
  if (v('BJCPSD') != 'Y') xlbjdSetCell(tr, row + 'XLXSBJDMX_BJCP', xlbjdAjax('GroupBJCPXX', [v('XLXHID'), v('XLGGID'), v('DYDJID')]));
  __doPostBack(m[1], 'Calc$' + m[2]);
});
</script>

</asp:Content>
