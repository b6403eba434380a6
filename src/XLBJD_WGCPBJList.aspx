<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_WGCPBJList" %>
<%-- 外购产品报价 / 无表价产品表价: the quote's lines without a list price (and, when WGCPTZBZ=Y, those flagged as purchased).
     The tick in column 0 (chkWGCP) flags the selected line as purchased; 全部/清空 flag or clear all lines; 导出 writes the
     lines to Excel (its menu opens the import); the hidden 刷新 reloads after the import. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="CustomButton" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="btnAll" runat="server" Text="全部外购" OnClick="btnAll_Click" />
      <gt:gtToolButton ID="btnClear" runat="server" Text="全部清空" OnClick="btnClear_Click" />
      <gt:gtToolButton ID="btnDCWGCP" runat="server" Text="导出外购" OnClick="btnDCWGCP_Click"
          OnDropDown="btnDCWGCP_DropDown" OnMenuItemClick="btnDCWGCP_MenuItemClick" />
      <gt:gtButton ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" style="display:none" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<gt:gtGridView ID="grdGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" Width="100%">
  <Columns>
    <asp:TemplateField HeaderText="外购">
      <ItemTemplate>
        <asp:CheckBox ID="chkWGCP" runat="server" AutoPostBack="true" OnCheckedChanged="chkWGCP_CheckedChanged" />
      </ItemTemplate>
    </asp:TemplateField>
    <gt:gtGridView_Column DataField="XLXSBJDMX_XSSX" HeaderText="序号" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_XLXHID" HeaderText="型号" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_XLGGID" HeaderText="规格" />
    <gt:gtGridView_Column DataField="XLBZID" HeaderText="标准" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_DYDJID" HeaderText="电压等级" />
    <gt:gtGridView_Column DataField="XLYSID" HeaderText="颜色" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_BJCP" HeaderText="报价产品" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_JLDW" HeaderText="计量单位" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_BJSL" HeaderText="报价数量" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_JGBBJ" HeaderText="表价" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_BZ" HeaderText="备注" />
  </Columns>
</gt:gtGridView>
<asp:HiddenField ID="txtWGCPYZZList" runat="server" />
<asp:HiddenField ID="txtFWGCPYZZList" runat="server" />
</asp:Content>
