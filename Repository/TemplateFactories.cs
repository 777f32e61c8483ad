using System.Collections.Generic;

namespace Repository
{
    public class template_factory : Repo<tblTemplate>
    {
        /// <summary>
        /// Templates of any type whose name contains the text.
        /// </summary>
        public List<tblTemplate> SearchTemplate(string text)
        {
            return Database.Query("SELECT * FROM tblTemplate WHERE contains(fldTemplateName, @p0) ORDER BY fldId", Database.Read<tblTemplate>, text);
        }

        public List<tblTemplate> GetAllByType(int type)
        {
            return Database.Query("SELECT * FROM tblTemplate WHERE fldTemplateType = @p0 ORDER BY fldId", Database.Read<tblTemplate>, type);
        }

        /// <summary>
        /// Templates of the type whose name contains the text, most used first.
        /// </summary>
        public List<tblTemplate> SearchTemplateByType(string text, int type)
        {
            return Database.Query("SELECT * FROM tblTemplate WHERE fldTemplateType = @p1 AND contains(fldTemplateName, @p0) ORDER BY fldTemplateCount DESC, fldId",
                Database.Read<tblTemplate>, text, type);
        }

        /// <summary>
        /// Counts one more use of the template.
        /// </summary>
        public void UpdateCount(int id)
        {
            Database.Scalar("UPDATE tblTemplate SET fldTemplateCount = fldTemplateCount + 1 WHERE fldId = @p0", id);
        }
    }

    public class templateitem_factory : Repo<tblTemplateItem>
    {
        public List<tblTemplateItem> GetTemplateItemsByTemplateId(int id)
        {
            return Database.Query("SELECT * FROM tblTemplateItem WHERE tblTemplateId = @p0 ORDER BY fldId", Database.Read<tblTemplateItem>, id);
        }
    }

    public class TemplateJournalItem_Factory : Repo<tblJournalTemplateItem>
    {
        /// <summary>
        /// The template's journal text, or a new empty item: Recept asks for recept templates too.
        /// </summary>
        public tblJournalTemplateItem GetTemplateJournalItemByTemplateId(int id)
        {
            return Database.First<tblJournalTemplateItem>("SELECT * FROM tblJournalTemplateItem WHERE tblTemplateId = @p0 ORDER BY fldId LIMIT 1", id);
        }
    }

    public class ReceptJournalItem_factory : Repo<TblTemplateRecept>
    {
        /// <summary>
        /// The template's recept line, or a new empty one.
        /// </summary>
        public TblTemplateRecept GetTemplateReceptItemByTemplateId(int id)
        {
            return Database.First<TblTemplateRecept>("SELECT * FROM TblTemplateRecept WHERE tblTemplateid = @p0 ORDER BY fldId LIMIT 1", id);
        }
    }
}
