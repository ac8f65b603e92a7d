-- Mimero Blog: a sample diary in the sample category.
INSERT INTO [Mimero_Diary]([MemberID],[CategoryID],[Title],[DiaryPic],[Intro],[Content],[KeyTag],[IsTop],[CommentNum],[ViewNum],[AddTime],[VisitURL]) VALUES(1,1,'欢迎使用 Mimero Blog','','这是安装时添加的第一篇日志。','<p>这是安装时添加的第一篇日志，可以在后台修改或删除。</p>','Mimero',0,0,0,'2026/01/01 00:00:00','');
