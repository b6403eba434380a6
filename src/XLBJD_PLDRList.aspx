<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_PLDRList" %>
<%-- 按材料清单导入: material lists (XLXSCLQD) searched through XLJGB_PLDRQuery.aspx; the ticked rows are added to the
     quote as new lines by 确认导入 (btnQR_Click). Class in XLBJD_PLDR_List.aspx.cs. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="ButtonTable" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="ImportButton" runat="server" Text="确认导入" OnClick="btnQR_Click" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<gt:gtGridView ID="ContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" CheckBox="true">
  <Columns>
    <asp:BoundField DataField="XLXSCLQD_XLXHID" HeaderText="型号" />
    <asp:BoundField DataField="XLXSCLQD_XLGGID" HeaderText="规格" />
    <asp:BoundField DataField="XLBZ" HeaderText="标准" />
    <asp:BoundField DataField="XLXSCLQD_DYDJID" HeaderText="电压等级" />
    <asp:BoundField DataField="XLXSCLQD_CLZL" HeaderText="材料重量" />
  </Columns>
</gt:gtGridView>
</asp:Content>
