<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_CXQSCLList" %>
<%-- 缺失材料: the materials of one quote line (XLXSBJDCLCB slots with a quantity), their prices and costs, so a missing
     price shows as a zero cost. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
报价产品：<gt:gtLabel ID="QuoteProductLabel" runat="server" />
<gt:gtGridView ID="grdContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="100" Width="100%">
  <Columns>
    <gt:gtGridView_Column DataField="BJCLID" HeaderText="报价材料" />
    <gt:gtGridView_Column DataField="BJCLMC" HeaderText="材料名称" />
    <gt:gtGridView_Column DataField="WLXX" HeaderText="物料" />
    <gt:gtGridView_Column DataField="CLJG" HeaderText="材料价格(元/Kg)" />
    <gt:gtGridView_Column DataField="CLSL" HeaderText="材料用量(Kg)" />
    <gt:gtGridView_Column DataField="px0" HeaderText="px0" />
    <gt:gtGridView_Column DataField="CLCB" HeaderText="材料成本" />
  </Columns>
</gt:gtGridView>
<asp:HiddenField ID="txtBJCLID" runat="server" />
<asp:HiddenField ID="MaterialNameField" runat="server" />
<asp:HiddenField ID="MaterialInfoField" runat="server" />
</asp:Content>
