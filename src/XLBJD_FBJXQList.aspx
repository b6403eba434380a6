<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_FBJXQList" %>
<%-- 负表价详情: the quote's lines with a negative list price or no material cost, with their causes (XLXSBJDMX_JSYCBZ
     read through the JZJ factor names). A price link calls CellClick, which fills the line's keys and clicks
     查询缺失材料 (btnCXQSCL_Click → XLBJD_CXQSCLList.aspx). Cell positions are fixed by the code (1-4 keys, 7 price, 8 cause). --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<script type="text/javascript">
function CellClick(xh, gg, bz, dy, xh2) {
    document.getElementById('<%= CableModelIdField.ClientID %>').value = xh;
    document.getElementById('<%= CableSpecIdField.ClientID %>').value = gg;
    document.getElementById('<%= CablePackIdField.ClientID %>').value = bz.split('|')[0];
    document.getElementById('<%= VoltageLevelIdField.ClientID %>').value = (dy == '&nbsp;' ? '' : dy);
    document.getElementById('<%= SequenceNoField.ClientID %>').value = xh2;
    document.getElementById('<%= btnMaterialDetail.ClientID %>').click();
    return false;
}
</script>
<asp:Table ID="AddTable" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtButton ID="btnMaterialDetail" runat="server" Text="查询缺失材料" OnClick="btnCXQSCL_Click" style="display:none" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<gt:gtGridView ID="ContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" Width="100%">
  <Columns>
    <gt:gtGridView_Column DataField="XLXSBJDMX_XSSX" HeaderText="序号" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_XLXHID" HeaderText="型号" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_XLGGID" HeaderText="规格" />
    <gt:gtGridView_Column DataField="XLBZ" HeaderText="标准" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_DYDJID" HeaderText="电压等级" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_BJCP" HeaderText="报价产品" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_JLDW" HeaderText="计量单位" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_JGBBJ" HeaderText="表价" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_JSYCBZ" HeaderText="负表价原因" />
  </Columns>
</gt:gtGridView>
<asp:HiddenField ID="CableModelIdField" runat="server" />
<asp:HiddenField ID="CableSpecIdField" runat="server" />
<asp:HiddenField ID="CablePackIdField" runat="server" />
<asp:HiddenField ID="VoltageLevelIdField" runat="server" />
<asp:HiddenField ID="SequenceNoField" runat="server" />
</asp:Content>
