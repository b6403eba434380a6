<%@ Page Language="C#" MasterPageFile="~/stubs/MasterOperation.master" Inherits="BraraRia.SalesQuote.BidDetailImportList" %>
<%-- 外部线缆产品导入: the lines of one external bid sheet (class BidDetailImportList, 19 partial files):
     filter, edit (each changed cell is saved by QueryGrid_CalculateField), parse, match, adjust, replace,
     delete, and import into the quote (ImportDetailButton; ImportButton is the callback of the DRASKInfo dialog). --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<asp:Table ID="ButtonTable" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="ProductItemButton" runat="server" Text="报价产品解析" OnClick="btnBJCPJX_Click" OnDropDown="btnBJCPJX_OnDropDown" OnMenuItemClick="btnBJCPJX_MenuItemClick" />
      <gt:gtToolButton ID="SpecFormatRuleButton" runat="server" Text="规格格式解析" Visible="false" OnDropDown="btnBJCPJX2_OnDropDown" OnMenuItemClick="btnBJCPJX2_MenuItemClick" />
      <gt:gtToolButton ID="ModelAdjustButton" runat="server" Text="型号调整" OnClick="btnXHTZ_Click" OnDropDown="btnXHTZ_OnDropDown" OnMenuItemClick="btnXHTZ_MenuItemClick" />
      <gt:gtToolButton ID="SpecAdjustButton" runat="server" Text="规格调整" OnClick="btnGGTZ_Click" OnDropDown="btnGGTZ_OnDropDown" OnMenuItemClick="btnGGTZ_MenuItemClick" />
      <gt:gtToolButton ID="btnXHGG" runat="server" Text="匹配型号规格" OnClick="btnXHGG_Click" OnMenuItemClick="btnXHGG_MenuItemClick">
        <Nodes><gt:gtTreeNode Value="0" Text="替代关系维护" /></Nodes>
      </gt:gtToolButton>
      <gt:gtToolButton ID="EquivalentReplaceButton" runat="server" Text="等效替换" Visible="false" OnClick="btnXLBJDXDXYTH_Click" OnDropDown="btnXLBJDXDXYTH_OnDropDown" OnMenuItemClick="btnXLBJDXDXYTH_MenuItemClick" />
      <gt:gtToolButton ID="StandardDefineButton" runat="server" Text="匹配标准电压等级" OnClick="btnBZDY_Click" OnMenuItemClick="btnBZDY_MenuItemClick">
        <Nodes><gt:gtTreeNode Value="0" Text="清空后重新匹配" /></Nodes>
      </gt:gtToolButton>
      <gt:gtToolButton ID="BrandSeriesButton" runat="server" Text="匹配线缆物料" Visible="false" OnClick="btnPPXLWL_Click" />
      <gt:gtToolButton ID="btnClear" runat="server" Text="清空条件" OnClick="btnClear_Click" />
      <gt:gtToolButton ID="btnDELETE" runat="server" Text="删除" OnClick="btnDELETE_Click" />
      <gt:gtToolButton ID="ImportDetailButton" runat="server" Text="导入报价单明细" OnClick="btnDRBJDMX_Click" OnMenuItemClick="btnDRBJDMX_MenuItemClick">
        <Nodes><gt:gtTreeNode Value="0" Text="覆盖导入" /></Nodes>
      </gt:gtToolButton>
      <gt:gtLabel ID="SequenceLabel" runat="server" Text="" />
    </asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell>
      <asp:LinkButton ID="linkXLXHID" runat="server" Text="型号" OnClick="linkXLXHID_Click" />
      <gt:gtComboBox ID="ModelCombo" runat="server" />
      <asp:LinkButton ID="linkXLBZID" runat="server" Text="标准" OnClick="linkXLBZID_Click" />
      <gt:gtComboBox ID="StandardCombo" runat="server" />
      <asp:LinkButton ID="linkDYDJID" runat="server" Text="电压等级" OnClick="linkDYDJID_Click" />
      <gt:gtComboBox ID="VoltageLevelCombo" runat="server" />
      <asp:LinkButton ID="linkXLYS" runat="server" Text="颜色" OnClick="linkXLYSID_Click" />
      <gt:gtComboBox ID="ColorCombo" runat="server" />
      <asp:LinkButton ID="linkJLDW" runat="server" Text="计量单位" OnClick="linkJLDW_Click" />
      <gt:gtComboBox ID="UnitCombo" runat="server" />
      <asp:LinkButton ID="linkXD" runat="server" Text="修订" OnClick="linkXD_Click" />
      <gt:gtComboBox ID="cbxXD" runat="server" />
      <asp:LinkButton ID="linkWG" runat="server" Text="外购" OnClick="linkWG_Click" />
      <gt:gtComboBox ID="cbxWG" runat="server" />
    </asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtLabel ID="GtLabel2" runat="server" Text="报价产品" />
      <gt:gtTextBox ID="ProductNameBox" runat="server" />
      <gt:gtLabel ID="lblZHCPML" runat="server" Text="产品目录" />
      <gt:gtTextBox ID="CatalogCodeBox" runat="server" />
      <asp:LinkButton ID="linkBHFCX" runat="server" Text="不合规查询" OnClick="linkBHFCX_Click" />
      <gt:gtComboBox ID="ResultFilterCombo" runat="server" />
      <gt:gtButton ID="btnCallBack" runat="server" Text="查询" OnClick="btnCallBack_Click" />
      外部报价单 <gt:gtTextBox ID="txtWBBJDID" runat="server" Width="120" />
    </asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtLabel ID="GtLabel3" runat="server" Text="替换栏目" />
      <gt:gtComboBox ID="cbxReplaceLM" runat="server" />
      <gt:gtLabel ID="lblReplaceBef" runat="server" Text="替换前" />
      <gt:gtTextBox ID="txtReplaceBef" runat="server" />
      <gt:gtLabel ID="lblReplaceAft" runat="server" Text="替换后" />
      <gt:gtTextBox ID="txtReplaceAft" runat="server" />
      <gt:gtButton ID="btnReplace" runat="server" Text="替换" OnClick="btnReplace_Click" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<div style="display:none">
  <gt:gtButton ID="btnRefreshXLXHID" runat="server" Text="" OnClick="btnRefreshXLXHID_Click" />
  <gt:gtButton ID="btnRefreshXLBZID" runat="server" Text="" OnClick="btnRefreshXLBZID_Click" />
  <gt:gtButton ID="btnRefreshDYDJID" runat="server" Text="" OnClick="btnRefreshDYDJID_Click" />
  <gt:gtButton ID="btnRefreshWGCPBZ" runat="server" Text="" OnClick="btnRefreshWGCPBZ_Click" />
  <gt:gtButton ID="btnRefreshXLYSID" runat="server" Text="" OnClick="btnRefreshXLYSID_Click" />
  <gt:gtButton ID="btnRefreshXLXHIDBHFCX" runat="server" Text="" OnClick="btnRefreshXLXHIDBHFCX_Click" />
  <gt:gtButton ID="ImportButton" runat="server" Text="" OnClick="btnDRMX_Click" />
</div>
<asp:HiddenField ID="txtRetXLXHID" runat="server" />
<asp:HiddenField ID="txtRetXLBZID" runat="server" />
<asp:HiddenField ID="txtRetDYDJID" runat="server" />
<asp:HiddenField ID="txtRetXLYSID" runat="server" />
<asp:HiddenField ID="txtRetWGCPBZ" runat="server" />
<asp:HiddenField ID="txtHid" runat="server" />
<asp:HiddenField ID="ImportCheckField" runat="server" />
<asp:HiddenField ID="txtCloseFlag" runat="server" />
<gt:gtPageControl ID="Tab" runat="server">
  <gt:gtPagePanel ID="XQXX" runat="server" ToolTip="详细信息">
    <asp:UpdatePanel ID="UPXQXX" runat="server">
      <ContentTemplate>
        <gt:gtAjaxGridView ID="QueryGrid" runat="server" CheckBox="true"
            OnCalculateField="QueryGrid_CalculateField"
            OnGetDropListColumnItems="QueryGrid_GetDropListColumnItems"
            OnGetDropDownColumnItems="QueryGrid_OnGetDropDownColumnItems">
          <Columns>
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_DRHH" HeaderText="导入行号" ReadOnly="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_BJCP" HeaderText="报价产品" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_WLID" HeaderText="物料编码" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDNR_LMNR" HeaderText="导入内容" ReadOnly="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_XLXHID" HeaderText="型号" CalculateField="true" EditType="DropDownList" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_XLGGID" HeaderText="规格" CalculateField="true" EditType="DropDownList" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_XLBZID" HeaderText="标准" CalculateField="true" EditType="DropDown" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_DYDJID" HeaderText="电压等级" CalculateField="true" EditType="DropDownList" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_XLYSID" HeaderText="颜色" CalculateField="true" EditType="DropDown" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_JLDW" HeaderText="计量单位" CalculateField="true" EditType="DropDown" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_BJSL" HeaderText="数量" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="3" NumberIsQuantity="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_CPBJ" HeaderText="产品报价" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_YXJG" HeaderText="意向价格" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_YZ" HeaderText="因子" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_YSCP" HeaderText="原始产品" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_KHWLID" HeaderText="客户物料编码" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_FBH" HeaderText="分包号" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_CPBJXJ" HeaderText="产品报价小计" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_BJJEXJ" HeaderText="报价金额小计" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_WGCPBZ" HeaderText="外购" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_JMBGS" HeaderText="简码报告书" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_LSJGBBJ" HeaderText="历史报价" ReadOnly="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_BZ" HeaderText="备注" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_XDBZ" HeaderText="已修订" ReadOnly="true" />
      <gt:gtAjaxGridViewColumn DataField="CLQWSC" HeaderText="无表价" ReadOnly="true" />
      <gt:gtAjaxGridViewColumn DataField="XHBHG" HeaderText="型号不合规" ReadOnly="true" />
      <gt:gtAjaxGridViewColumn DataField="GGBHG" HeaderText="规格不合规" ReadOnly="true" />
      <gt:gtAjaxGridViewColumn DataField="DYDJBHG" HeaderText="电压等级不合规" ReadOnly="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_ZHCPMLMC" HeaderText="综合产品目录" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_CPMLMC" HeaderText="产品目录" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_PWQDID" HeaderText="品位渠道" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_PWQDWLMC" HeaderText="品位渠道物料名称" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_PWQDMS" HeaderText="品位渠道描述" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMX_GWWLBM" HeaderText="国网物料编码" CalculateField="true" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ01" HeaderText="因子值01" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ02" HeaderText="因子值02" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ03" HeaderText="因子值03" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ04" HeaderText="因子值04" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ05" HeaderText="因子值05" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ06" HeaderText="因子值06" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ07" HeaderText="因子值07" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ08" HeaderText="因子值08" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ09" HeaderText="因子值09" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ10" HeaderText="因子值10" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ11" HeaderText="因子值11" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ12" HeaderText="因子值12" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ13" HeaderText="因子值13" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ14" HeaderText="因子值14" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ15" HeaderText="因子值15" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ16" HeaderText="因子值16" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ17" HeaderText="因子值17" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ18" HeaderText="因子值18" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ19" HeaderText="因子值19" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
      <gt:gtAjaxGridViewColumn DataField="XLWBBJDMXYZZ_YZZ20" HeaderText="因子值20" CalculateField="true" EditType="FloatEdit" NumberDecimalPlace="2" />
          </Columns>
        </gt:gtAjaxGridView>
      </ContentTemplate>
    </asp:UpdatePanel>
  </gt:gtPagePanel>
</gt:gtPageControl>
</asp:Content>
