-- Mimero Blog: a sample category.
INSERT INTO [Mimero_Category]([MemberID],[OrderID],[CategoryName],[CategoryDir],[VisitURL]) VALUES(1,1,'默认分类','default','/default/index.htm');
